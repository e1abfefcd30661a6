/*
 * Runs SQL Server stored procedures and scalar functions for moves kept in the_move. It covers
 * recalculating positions and sums, cancelling point-of-sale moves and copying them, building QR
 * code text, finding neighbouring document keys, checking closed VAT periods, and listing
 * unfiscalized invoices, fiscalization fixes and advance payments that can be cancelled. Most
 * methods take the connection owned by the EF Core context, open it only when needed, and close it
 * at the end instead of disposing it. The three list methods work the same way: run a temp-table
 * create script, let a procedure fill the table, read it back on the same connection, then filter,
 * sort and page in memory.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApi.Contracts.Enums;
using LanreVex.WebApi.Contracts.Fisc;
using LanreVex.WebApiDomain.Extensions;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using LanreVex.WebApiDomain.Models.Batch;
using PAW.Contracts.Enums;
using PAW.Contracts.Enums.Localization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LanreVex.WebApiDomain.Managers
{
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager
    {
        #region Produkcija

        /// <summary>
        /// Recalculates the positions of one move in the database, then returns the freshly
        /// computed totals. The sums are read only after the recalculation procedure has run, so
        /// they reflect the new positions.
        /// </summary>
        public MoveGetOutSumResponse RecalculateMovePositions(RecalculateMovePositions data, int userId, string companyCurrency)
        {
            MoveGetOutSumResponse output = new MoveGetOutSumResponse();

            var conn = Context.Database.GetDbConnection();
            // data.AcKey must name an existing move. Its document type navigation is loaded here
            // because its AcType is sent as @cTip below.
            var move = DbEntitySet.Include(i => i.AcDocTypeNavigation).SingleOrDefault(x => x.AcKey == data.AcKey);

            using (var command = conn.CreateCommand())
            {
                command.CommandText = "pHE_MoveOrderItemWOSChg";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@cKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@cTip", (move.AcDocTypeNavigation.AcType)));
                command.Parameters.Add(new SqlParameter("@cNacProdaje", data.WayOfSale));
                // Both flags are fixed to "T" for every call; only the key, way of sale, FX rate
                // and user vary.
                command.Parameters.Add(new SqlParameter("@cIsDDV", "T"));
                command.Parameters.Add(new SqlParameter("@p_nRecalcMI", "T"));
                command.Parameters.Add(new SqlParameter("@p_nFXRate", data.FxRate));
                command.Parameters.Add(new SqlParameter("@nUserId", userId));
              
                if (command.Connection.State != ConnectionState.Open)
                    command.Connection.Open();

                command.ExecuteNonQuery();

                // This may be null when the move's document type has no entry in VPaSetDocType; it
                // is passed to the sum helper as is.
                var documentType = Context.VPaSetDocType.FirstOrDefault(x => x.AcDocType == move.AcDocType);

                // The totals are computed with the move's own currency and rounding settings,
                // while the company currency is passed as the invoice currency.
                output = InvoiceSumsProceduresHelper.InvoiceGetOutSum(Context.Database.GetDbConnection(), "pHE_MoveGetOutSum76a", new MoveGetOutSumRequest
                {
                    AcKey = move.AcKey,
                    Currency = move.AcCurrency,
                    DocType = move.AcDocType,
                    RoundItem = move.AnRoundItem,
                    RoundValue = move.AnRoundValue,
                    IsMove = true,
                    InvoiceCurrency = companyCurrency

                }, documentType, userId);
            }

            // The connection is closed only on the normal path; the context keeps owning it.
            conn.Close();

            return output;
        }

        /// <summary>
        /// Returns the QR code text built by the database function for a Croatian-format document
        /// key. A null key is sent as an empty string.
        /// </summary>
        public string CreateQRCodeHR(string acKey)
        {
            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandText = "select dbo.fHE_CreateQRCodeHR(@acKey)";
                command.Parameters.Add(new SqlParameter("@acKey", acKey ?? string.Empty));

                if (command.Connection.State != ConnectionState.Open)
                    command.Connection.Open();

                // A SQL NULL comes back as DBNull, whose ToString gives an empty string. The
                // connection is left open for the context.
                return command.ExecuteScalar().ToString();
            }
        }

        /// <summary>
        /// Same as CreateQRCodeHR, but it calls the Montenegrin-format QR function.
        /// </summary>
        public string CreateQRCodeME(string acKey)
        {
            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandText = "select dbo.fHE_CreateQRCodeME(@acKey)";
                command.Parameters.Add(new SqlParameter("@acKey", acKey ?? string.Empty));

                if (command.Connection.State != ConnectionState.Open)
                    command.Connection.Open();

                return command.ExecuteScalar().ToString();
            }
        }

        /// <summary>
        /// Cancels a point-of-sale move through a procedure and returns the key of the new
        /// cancelling document together with its status and error text.
        /// </summary>
        public ProcedureModels.InvoiceProcedureResponse PosMoveStornoNew(InvoiceCancelData data, int userId)
        {
            var output = new ProcedureModels.InvoiceProcedureResponse();
            var conn = Context.Database.GetDbConnection();

            using (var command = conn.CreateCommand())
            {
                command.CommandText = "pHE_PosMoveStornoNew";
                command.CommandType = CommandType.StoredProcedure;

                // Set procedure parameters
                command.Parameters.Add(new SqlParameter("@cKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@cDocType", data.DocType));
                // An empty destination key is always sent here.
                command.Parameters.Add(new SqlParameter("@cDestKey", string.Empty));
                command.Parameters.Add(new SqlParameter("@nUserId", userId));

                // Out parameters
                command.Parameters.Add(ProcedureHelper.CreateParameter("@cNewKey", SqlDbType.NVarChar, 13, null, System.Data.ParameterDirection.Output));
                // The sizes bound what the procedure can return: 13 characters for the new key,
                // 1024 for the error and 2 for the status.
                command.Parameters.Add(ProcedureHelper.CreateParameter("@cErrorOut", SqlDbType.NVarChar, 1024, null, System.Data.ParameterDirection.Output));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@cStatusOut", SqlDbType.NVarChar, 2, null, System.Data.ParameterDirection.Output));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                    command.Connection.Open();

                command.ExecuteNonQuery();

                // Populate the posting result
                output.AcKey = ProcedureHelper.GetParameterData<string>(command, "@cNewKey");
                // The output parameters hold their values only after ExecuteNonQuery, so they are
                // read afterwards.
                output.Status = ProcedureHelper.GetParameterData<string>(command, "@cStatusOut");
                output.Error = ProcedureHelper.GetParameterData<string>(command, "@cErrorOut");
            }

            conn.Close();

            return output;
        }

        /// <summary>
        /// Copies data from the document ackey onto its cancelling document stornoKey through a
        /// procedure. It returns nothing, so any failure shows only as an exception from
        /// ExecuteNonQuery.
        /// </summary>
        public void CreateStornoCopy(string ackey, string stornoKey, int userId)
        {
            var conn = Context.Database.GetDbConnection();

            using (var command = conn.CreateCommand())
            {
                command.CommandText = "pHE_CreateStornoCopy";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@p_cKey", ackey));
                command.Parameters.Add(new SqlParameter("@p_cStornoKey", stornoKey));
                command.Parameters.Add(new SqlParameter("@p_nUserID", userId));

                if (command.Connection.State != ConnectionState.Open)
                    command.Connection.Open();

                command.ExecuteNonQuery();
            }

            conn.Close();
        }

        /// <summary>
        /// Returns the key of the previous or next document in the_move that has the same
        /// acDocType, as chosen by isPrevious.
        /// </summary>
        public string GetNeighbour(string acKey, string docType, bool isPrevious)
        {
            // The context owns this connection: it is closed when done, not disposed.
            var conn = Context.Database.GetDbConnection();
            try
            {
                // The connection is passed open or closed as it stands; the finally closes it even
                // when the lookup throws.
                return NavigationHelper.DocumentKeySelect(conn, "the_move", "acKey", acKey, "acDocType", docType, isPrevious);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Lists invoices that are not yet fiscalized for the author's move document types and
        /// returns one page of them together with the total count and sums.
        /// </summary>
        public PagedResultIssuedBills<FiscUnfiscalizedInvoice> GetFiscUnfiscalizedList(PaMoveListRequest data, Localization.Code loc)
        {
            List<string> doctypes = _documentTypeManager.GetMoveDocTypes(data.Author);

            // The search value is taken before the keywords are changed, so the free-text search
            // still uses the user's original input.
            var searchValue = SearchFilterHelper.GetSearchValue(data.Keywords);

            // Dashes and percent signs are stripped for the later Filter(data) call; for example
            // "12-34%" becomes "1234".
            data.Keywords = data.Keywords?.Replace("-", string.Empty).Replace("%", string.Empty);

            string script;
            List<FiscUnfiscalizedInvoice> invoice = new List<FiscUnfiscalizedInvoice>();
            IQueryable<FiscUnfiscalizedInvoice> invoiceResult;

            // The context owns this connection: it is closed when done, not disposed.
            var conn = Context.Database.GetDbConnection();
            try
            {
                // The temp table lives only in this connection's session. The create script, the
                // procedure that fills it and the select that reads it must therefore all run
                // before the connection is closed.
                script = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveFiscalOverview");
                script = script.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, script);

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = $"pHE_FiscUnfiscalizedList";
                    command.CommandType = CommandType.StoredProcedure;

                    // Set procedure parameters
                    command.Parameters.Add(new SqlParameter("@acLocalization", loc.ToString()));
                    command.Parameters.Add(new SqlParameter("@adDateFrom", data.DateFrom));
                    command.Parameters.Add(new SqlParameter("@adDateTo", data.DateTo));
                    // An empty DocType falls back to all of the author's move types joined by
                    // commas; for example, the list A, B gives "A,B".
                    command.Parameters.Add(new SqlParameter("@acDocType", string.IsNullOrEmpty(data.DocType) ? string.Join(",", doctypes) : data.DocType));
                    command.Parameters.Add(new SqlParameter("@acDocStatus", string.Empty));

                    if (command.Connection.State != System.Data.ConnectionState.Open)
                        command.Connection.Open();

                    command.ExecuteNonQuery();
                }

                using (var command = conn.CreateCommand())
                {
                    // The ORDER BY sets only the read order; Sort(data) below sets the final
                    // order.
                    command.CommandText = $@"SELECT * FROM #lHE_MoveFiscalOverview ORDER BY acKey";

                    if (command.Connection.State != System.Data.ConnectionState.Open)
                        command.Connection.Open();

                    invoice = new List<FiscUnfiscalizedInvoice>();

                    using (var reader = command.ExecuteReader())
                    {
                        // With no rows, the list stays empty and the method returns zero items and
                        // zero sums.
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // NULL text columns become empty strings, NULL numbers become 0
                                // and a NULL print time stays null.
                                invoice.Add(new FiscUnfiscalizedInvoice
                                {
                                    AcKey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty,
                                    FiscTypeDesc = !reader.IsDBNull(reader.GetOrdinal("acFiscTypeDesc")) ? reader.GetString(reader.GetOrdinal("acFiscTypeDesc")) : string.Empty,
                                    WorkPlace = !reader.IsDBNull(reader.GetOrdinal("acWorkplace")) ? reader.GetString(reader.GetOrdinal("acWorkplace")) : string.Empty,
                                    FiscalDevice = !reader.IsDBNull(reader.GetOrdinal("acFiscalDevice")) ? reader.GetString(reader.GetOrdinal("acFiscalDevice")) : string.Empty,
                                    Error = !reader.IsDBNull(reader.GetOrdinal("acError")) ? reader.GetString(reader.GetOrdinal("acError")) : string.Empty,
                                    ForPay = !reader.IsDBNull(reader.GetOrdinal("anForPay")) ? reader.GetDecimal(reader.GetOrdinal("anForPay")) : 0,
                                    FiscalNumber = !reader.IsDBNull(reader.GetOrdinal("anFiscalNumber")) ? reader.GetInt32(reader.GetOrdinal("anFiscalNumber")) : 0,
                                    DateTimePrint = !reader.IsDBNull(reader.GetOrdinal("adDateTimePrint")) ? reader.GetDateTime(reader.GetOrdinal("adDateTimePrint")) : (DateTime?)null,
                                });
                            }
                        }
                    }

                    // The free-text search covers only these properties. The count and the sums
                    // cover every match, and only the items are paged.
                    invoiceResult = invoice.AsQueryable().Filter(data).Filter(new List<string> { "AcKey", "Workplace", "ForPay", "FiscalDevice", "DateTimePrint" }, searchValue).Sort(data);

                    // Filtering, counting, summing and paging all run in memory over the full list
                    // that was read above.
                    return new PagedResultIssuedBills<FiscUnfiscalizedInvoice>
                    {
                        TotalItems = invoiceResult.Count(),
                        Items = invoiceResult.Paginate(data, takeAll: data.TakeAll),
                        SumAmount = invoiceResult.Sum(s => s.Value),
                        SumAmountWithVat = invoiceResult.Sum(s => s.ForPay)
                    };
                }
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Lists documents whose fiscalization needs fixing and returns one page of them together
        /// with the total count.
        /// </summary>
        public PagedResultIssuedBills<FiscalFixDocument> GetFiscalFixDocumentOverview(PaMoveListRequest data)
        {
            List<string> doctypes = _documentTypeManager.GetMoveDocTypes(data.Author);
            var searchValue = SearchFilterHelper.GetSearchValue(data.Keywords);

            // As in the unfiscalized list, dashes and percent signs are stripped only after the
            // search value has been taken.
            data.Keywords = data.Keywords?.Replace("-", string.Empty).Replace("%", string.Empty);
            // The context owns this connection: it is closed when done, not disposed.
            var conn = Context.Database.GetDbConnection();
            try
            {
                // The temp table is created on this same connection so that the procedure and the
                // select below can see it.
                string script = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveFiscalisationFix");
                script = script.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, script);

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = $"pHE_GetFiscalFixDocumentOverview";
                    command.CommandType = CommandType.StoredProcedure;

                    // Set procedure parameters
                    command.Parameters.Add(new SqlParameter("@DateFrom", data.DateFrom));
                    command.Parameters.Add(new SqlParameter("@DateTo", data.DateTo));
                    command.Parameters.Add(new SqlParameter("@acDocType", string.IsNullOrEmpty(data.DocType) ? string.Join(",", doctypes) : data.DocType));
                    // The document status is always fixed to "T" for this overview.
                    command.Parameters.Add(new SqlParameter("@DocStatus", "T"));

                    if (command.Connection.State != System.Data.ConnectionState.Open)
                        command.Connection.Open();

                    command.ExecuteNonQuery();
                }

                using (var command = conn.CreateCommand())
                {
                    // More columns are selected than are mapped below; only the key, error,
                    // attempt count and the two dates are read.
                    command.CommandText = $@"SELECT ackey, anNo, acType, acDescription, anAttempt, adFiscalDate, acError, adTimeChg, adTimeIns, acKeyView FROM #lHE_MoveFiscalisationFix";

                    if (command.Connection.State != System.Data.ConnectionState.Open)
                        command.Connection.Open();

                    List<FiscalFixDocument> fiscalFixList = new List<FiscalFixDocument>();
                    IQueryable<FiscalFixDocument> fiscalFixDocumentResult;

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // A NULL attempt count becomes 0, and a NULL fiscal or insert time
                                // stays null.
                                fiscalFixList.Add(new FiscalFixDocument
                                {
                                    AcKey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty,
                                    Error = !reader.IsDBNull(reader.GetOrdinal("acError")) ? reader.GetString(reader.GetOrdinal("acError")) : string.Empty,
                                    Attempt = !reader.IsDBNull(reader.GetOrdinal("anAttempt")) ? reader.GetInt32(reader.GetOrdinal("anAttempt")) : 0,
                                    FiscalDate = reader.IsDBNull(reader.GetOrdinal("adFiscalDate")) ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("adFiscalDate")),
                                    TimeIns = reader.IsDBNull(reader.GetOrdinal("adTimeIns")) ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("adTimeIns")),
                                });
                            }
                        }
                    }

                    // The free-text search covers only the key, attempt count and fiscal date. The
                    // count covers every match, and only the items are paged.
                    fiscalFixDocumentResult = fiscalFixList.AsQueryable().Filter(data).Filter(new List<string> { "AcKey", "Attempt", "FiscalDate" }, searchValue).Sort(data);

                    // No sums are returned here, only the count and the requested page.
                    return new PagedResultIssuedBills<FiscalFixDocument>
                    {
                        TotalItems = fiscalFixDocumentResult.Count(),
                        Items = fiscalFixDocumentResult.Paginate(data, takeAll: data.TakeAll)
                    };
                }
            }
            finally
            {
                conn.Close();
            }
        }
        #endregion

        /// <summary>
        /// Asks the database whether the given date falls in a closed VAT period, and returns the
        /// period text and the one-character result that the procedure sets.
        /// </summary>
        public TestClosedVATPeriodResult TestClosedVATPeriod(DateTime date)
        {
            var output = new TestClosedVATPeriodResult();
            var conn = Context.Database.GetDbConnection();

            using (var command = conn.CreateCommand())
            {
                command.CommandText = "pHE_TestClosedVATPeriod";
                command.CommandType = CommandType.StoredProcedure;

                // Set procedure parameters
                command.Parameters.Add(new SqlParameter("@p_dDate", date));

                // Out parameters
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cPeriod", SqlDbType.VarChar, 7, null, System.Data.ParameterDirection.Output));
                // The output sizes cap the period at 7 characters and the result at 1.
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cResult", SqlDbType.Char, 1, null, System.Data.ParameterDirection.Output));
               
                if (command.Connection.State != System.Data.ConnectionState.Open)
                    command.Connection.Open();

                command.ExecuteNonQuery();

                // Populate the posting result
                output.Period = ProcedureHelper.GetParameterData<string>(command, "@p_cPeriod");
                // Both values are read after execution, because output parameters are filled only
                // by ExecuteNonQuery.
                output.Result = ProcedureHelper.GetParameterData<string>(command, "@p_cResult");
            }

            conn.Close();

            return output;
        }

        /// <summary>
        /// Prepares the list of advance payments up to data.Date that can be cancelled, optionally
        /// limited to one subject. It returns the rows the procedure puts into the temp table.
        /// </summary>
        public List<AdvancePaymentCancelItem> AdvancePaymentPrepareCancel(AdvancePaymentCancel data)
        {

            // The context owns this connection: it is closed when done, not disposed.
            var conn = Context.Database.GetDbConnection();
            try
            {
                // The temp table has to exist in this session before the procedure fills it and
                // the select reads it.
                string script = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveWizCloseAvans");
                script = script.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, script);

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = $"pHE_AdvancePaymentStornoPreparedData";
                    command.CommandType = CommandType.StoredProcedure;

                    // Issued advances are matched on the issuer and all other types on the
                    // receiver.
                    var identifier = data.AdvancePaymentType == AdvancePaymentType.Issued ? "G.acIssuer" : "G.acReceiver";
                    // The subject is put into the SQL text as a literal with each single quote
                    // doubled. For example, issued subject A'B gives G.acIssuer = 'A''B' AND. An
                    // empty subject adds no condition.
                    var filter = !String.IsNullOrEmpty(data.Subject) ? $@"{identifier} = '{data.Subject.Replace("'", "''")}' AND" : "";

                    // Set procedure parameters
                    command.Parameters.Add(new SqlParameter("@p_cDocType", string.Empty));
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    // Dates are sent as unseparated yyyyMMdd text, which SQL Server reads the same
                    // way under any language setting.
                    command.Parameters.Add(new SqlParameter("@p_cDateRate", data.DateRate.ToString("yyyyMMdd")));
                    // The date condition is always added, so with no subject the filter is only
                    // G.adDate <= the date.
                    command.Parameters.Add(new SqlParameter("@p_cFilter", filter + $@" G.adDate <= '{data.Date.ToString("yyyyMMdd")}'"));
                    // The VAT type is "IN" for issued advances and empty for any other type.
                    command.Parameters.Add(new SqlParameter("@p_cVatType", data.AdvancePaymentType == AdvancePaymentType.Issued ? "IN" : string.Empty));

                    if (command.Connection.State != System.Data.ConnectionState.Open)
                        command.Connection.Open();

                    command.ExecuteNonQuery();
                }

                using (var command = conn.CreateCommand())
                {
                    // Paid is the paid amount minus the selected amount, and the difference is the
                    // total minus that. For example, Skupaj 100, anPaid 70 and Izbrano 20 give
                    // Paid 50 and Difference 50.
                    command.CommandText = $@"select dbo.fPA_KeyRetParam(acKey) acKeyView, acMarked, acKey, adDate, Skupaj anTotal, anPaid - Izbrano as anPaid, acCurrency,
                         Skupaj - (anPaid - Izbrano)  as anDiff, acSubjekt, anPaid2 from #lHE_MoveWizCloseAvans order by acKey";

                    if (command.Connection.State != System.Data.ConnectionState.Open)
                        command.Connection.Open();

                    var advancePaymentItems = new List<AdvancePaymentCancelItem>();
                    using (var reader = command.ExecuteReader())
                    {
                        // With no rows, an empty list is returned.
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // GetDouble requires the amount columns to come back as float.
                                // Their values are then cast to decimal, and NULL amounts become
                                // 0.
                                advancePaymentItems.Add(new AdvancePaymentCancelItem
                                {
                                    AcKey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty,
                                    AcKeyView = !reader.IsDBNull(reader.GetOrdinal("acKeyView")) ? reader.GetString(reader.GetOrdinal("acKeyView")) : string.Empty,
                                    Subject = !reader.IsDBNull(reader.GetOrdinal("acSubjekt")) ? reader.GetString(reader.GetOrdinal("acSubjekt")) : string.Empty,
                                    Marked = !reader.IsDBNull(reader.GetOrdinal("acMarked")) ? reader.GetString(reader.GetOrdinal("acMarked")) : "F",
                                    Date = reader.IsDBNull(reader.GetOrdinal("adDate")) ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("adDate")),
                                    TotalPrice = (decimal)(!reader.IsDBNull(reader.GetOrdinal("anTotal")) ? reader.GetDouble(reader.GetOrdinal("anTotal")) : 0),
                                    Difference = (decimal)(!reader.IsDBNull(reader.GetOrdinal("anDiff")) ? reader.GetDouble(reader.GetOrdinal("anDiff")) : 0),
                                    Paid = (decimal)(!reader.IsDBNull(reader.GetOrdinal("anPaid")) ? reader.GetDouble(reader.GetOrdinal("anPaid")) : 0),
                                    CreateNewDoc = "T",
                                    Currency = !reader.IsDBNull(reader.GetOrdinal("acCurrency")) ? reader.GetString(reader.GetOrdinal("acCurrency")) : string.Empty,
                                    ForClosing = (decimal)(!reader.IsDBNull(reader.GetOrdinal("anPaid2")) ? reader.GetDouble(reader.GetOrdinal("anPaid2")) : 0)
                                });
                            }
                        }
                    }

                    // Marked falls back to "F" on NULL, and CreateNewDoc is always "T", so every
                    // row starts out set to create a new document.
                    return advancePaymentItems;
                }
            }
            finally
            {
                // Closing here ends use of the session that held the temp table, whether the
                // method returned or threw.
                conn.Close();
            }
        }

    }
}
