/*
 * Wraps stored procedures for a move's advance payments and currency changes: creating an advance
 * payment source invoice, listing advance payments that can be linked or reversed, reading a
 * pre-invoice's open amount, confirming links, and recalculating a move after a currency or FX
 * rate change. Each public method takes the Entity Framework context's own DbConnection, opens it
 * only if it is closed, runs commands on it and closes it when it finishes. The listing and
 * confirmation paths depend on session-local # temp tables. The creation script, the filling
 * procedure and the later SELECT or UPDATE statements must all run on that one open connection, in
 * that order, before it is closed. GetMoveAdvancePaymentLinkItems is the shared step: it fills
 * #lHE_MoveAdvanceLink and reads it back. Its callers must create the table first and close the
 * connection afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;

namespace LanreVex.WebApiDomain.Managers
{
    /// <summary>
    /// TheMove manager, implements all interfaces popped up from the GDPRManager
    /// </summary>
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager
    {
        /// <summary>
        /// Create advance payment source invoice
        /// </summary>
        /// <param name="data">AdvancePaymentCreateRequest</param>
        /// <param name="userId">UserID</param>
        /// <returns>AdvancePaymentCreateResponse</returns>
        public AdvancePaymentCreateResponse CreateAdvancePayment(AdvancePaymentCreateRequest data, int userId)
        {
            // The response is created before the try so the catch block can return it with only
            // Error set. AcKey and Status then keep their defaults.
            var result = new AdvancePaymentCreateResponse();
            try
            {
                var conn = Context.Database.GetDbConnection();
                using (var command = conn.CreateCommand())
                {
                    // Specify stored procedure name.
                    command.CommandText = "pHE_CreateAdvancePayment";
                    // With CommandType.StoredProcedure, CommandText is sent as a procedure name
                    // and each parameter is bound by its name.
                    command.CommandType = CommandType.StoredProcedure;

                    // Create parameters.
                    command.Parameters.Add(new SqlParameter("@p_cOwner", data.Owner));
                    command.Parameters.Add(new SqlParameter("@p_cDocType", data.DocType));
                    command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                    command.Parameters.Add(new SqlParameter("@p_dDateBeforeVAT", data.DateBeforeVAT));
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_cIdent", data.Ident));
                    command.Parameters.Add(new SqlParameter("@p_nNo", data.AnNo));
                    command.Parameters.Add(new SqlParameter("@p_nPercent", data.Percent));
                    // The procedure expects flags as one-character strings, so the bool becomes
                    // "T" when true and "F" when false. CreateByVAT below is converted the same
                    // way.
                    command.Parameters.Add(new SqlParameter("@p_cIdentChecked", (data.IdentChecked) ? "T" : "F"));
                    command.Parameters.Add(new SqlParameter("@p_cNoteText", data.NoteText));
                    command.Parameters.Add(new SqlParameter("@p_nDateType", data.DateType));
                    command.Parameters.Add(new SqlParameter("@p_nUserId", userId));
                    command.Parameters.Add(new SqlParameter("@p_cCreateByVAT", (data.CreateByVAT) ? "T" : "F"));
                    // The three outputs are declared with fixed sizes: 13 characters for the new
                    // key, 2 for the status and 4000 for the error text. Values the procedure
                    // writes that are longer than these sizes come back cut to that length.
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cKeyOut", SqlDbType.VarChar, 13, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cStatus", SqlDbType.VarChar, 2, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cErrorMsg", SqlDbType.VarChar, 4000, parameterDirection: ParameterDirection.Output));

                    // The context's connection may already be open from earlier Entity Framework
                    // work, and calling Open on an open connection throws, so it is opened only
                    // when it is not open.
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();
                    // Output values can be read only after ExecuteNonQuery has returned. They are
                    // taken from the command's parameter collection by name.
                    result.AcKey = ProcedureHelper.GetParameterData<string>(command, "@p_cKeyOut");
                    result.Status = ProcedureHelper.GetParameterData<string>(command, "@p_cStatus");
                    result.Error = ProcedureHelper.GetParameterData<string>(command, "@p_cErrorMsg");
                }
                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                // Any failure, from opening the connection to reading the outputs, is turned into
                // the response's Error message instead of being thrown to the caller.
                result.Error = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get financial documents of type advance payment from a business partner and a specified date
        /// </summary>
        /// <param name="data">PaMoveAdvancePaymentLinksRequest</param>
        /// <returns>PaMoveAdvancePaymentLinksResponse</returns>
        public List<PaMoveAdvancePaymentLinksResponse> MoveAdvancePaymentLinks(PaMoveAdvancePaymentLinksRequest data)
        {
            // The connection is not opened here. The temp table script below has to run on this
            // same connection so the table exists in the session the procedure and the SELECT use.
            var conn = Context.Database.GetDbConnection();

            #region Pripravi ppa_temp_table_create_text in jo poženi

            string source = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveAdvanceLink");
            // Only the exact Environment.NewLine sequence and tab characters are removed, so the
            // fetched script is run as a single line of text.
            source = source.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
            StockProceduresHelper.ExecuteSqlQueryScript(conn, source);

            #endregion

            // Only this command is disposed. The helper creates and runs its own second command
            // for the read.
            using (var command = conn.CreateCommand())
            {
                var response = GetMoveAdvancePaymentLinkItems(command, conn, data);
                conn.Close();
                return response;
            }
        }

        /// <summary>
        /// Fills #lHE_MoveAdvanceLink through pHE_AdvancePaymentGetItems and then reads the rows of
        /// the requested document type back. It expects the temp table to exist already on conn and
        /// leaves the connection open, so the caller creates the table before calling it and closes
        /// the connection after. AdvancePaymentConfirmation calls it only to fill the table and
        /// does not use the returned list.
        /// </summary>
        private List<PaMoveAdvancePaymentLinksResponse> GetMoveAdvancePaymentLinkItems(DbCommand command, DbConnection conn, PaMoveAdvancePaymentLinksRequest data)
        {
            var result = new List<PaMoveAdvancePaymentLinksResponse>();

            command.CommandText = "pHE_AdvancePaymentGetItems";
            command.CommandType = CommandType.StoredProcedure;

            // Single quotes in the subject are doubled because the value is placed inside a quoted
            // SQL literal in the filter text. For example, O'Neil becomes O''Neil. A null Subject
            // stays null and so adds nothing between the quotes.
            string subject = data.Subject?.Replace("'", "''");
            string filter;
            // InvoiceType "I" filters on the receiver column, and any other value, including null,
            // filters on the issuer. Subject "ACME" with type "I" gives " G.acReceiver = 'ACME'".
            if (data.InvoiceType == "I")
                filter = " G.acReceiver = '" + subject + "'";
            else
                filter = " G.acIssuer = '" + subject + "'";

            // The date bound is added as an eight-digit yyyyMMdd literal. When Date has no value,
            // the server's current local date is used, so the filter then includes documents dated
            // up to and including today.
            filter += " AND G.adDate <= '" + (data.Date.HasValue ? data.Date.Value.ToString("yyyyMMdd") : DateTime.Now.ToString("yyyyMMdd")) + "'";

            command.Parameters.Add(new SqlParameter("@p_cFIlter", filter));
            // The VAT argument follows the same switch as the filter: an empty string for "I" and
            // "In" for every other invoice type.
            command.Parameters.Add(new SqlParameter("@p_cVAT", (data.InvoiceType == "I" ? string.Empty : "In")));
            command.Parameters.Add(new SqlParameter("@p_cDocType", data.DocType));
            // A null or empty key is sent as an empty string rather than as a missing value.
            command.Parameters.Add(new SqlParameter("@p_cKey", !string.IsNullOrEmpty(data.AcKey) ? data.AcKey : string.Empty));
            command.Parameters.Add(new SqlParameter("@p_dFXRateDate", data.Date));
            command.Parameters.Add(new SqlParameter("@p_cType", data.Type));

            if (command.Connection.State != ConnectionState.Open)
            {
                command.Connection.Open();
            }

            // The procedure returns no result set here. Its output is the rows it writes into the
            // session's temp table, which the next command reads.
            command.ExecuteNonQuery();

            var command2 = conn.CreateCommand();
            // Only rows of the requested document type are returned, sorted by acKey. A null
            // DocType is sent as an empty string, so only rows whose acDocType is empty would
            // match.
            command2.CommandText = "select * from #lHE_MoveAdvanceLink where acDocType = @docType order by acKey";
            command2.Parameters.Add(new SqlParameter("@docType", data.DocType ?? string.Empty));
            using (var reader = command2.ExecuteReader())
            {
                // When the query finds nothing, the loop is skipped and an empty list is returned
                // rather than null.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // The amount columns are read as double and then cast to decimal, so they
                        // carry double precision rather than the exact decimal value.
                        result.Add(new PaMoveAdvancePaymentLinksResponse()
                        {
                            AcKey = ProcedureHelper.GetReaderData<string>(reader, "acKey"),
                            Doc1 = ProcedureHelper.GetReaderData<string>(reader, "acDoc1"),
                            Doc2 = ProcedureHelper.GetReaderData<string>(reader, "acDoc2"),
                            UseDoc1Doc2 = ProcedureHelper.GetReaderData<string>(reader, "acUseDoc1Doc2"),
                            UseDateVatFromInvoice = ProcedureHelper.GetReaderData<string>(reader, "acUseDateVATFromInvoice"),
                            Date = ProcedureHelper.GetReaderData<DateTime>(reader, "adDate"),
                            Paid = (decimal)ProcedureHelper.GetReaderData<double>(reader, "anPaid"),
                            PaidTax = (decimal)ProcedureHelper.GetReaderData<double>(reader, "PlacanoDDV"),
                            Selected = (decimal)ProcedureHelper.GetReaderData<double>(reader, "Izbrano"),
                            VatBase = (decimal)ProcedureHelper.GetReaderData<double>(reader, "anVATBase"),
                            SelectedTax = (decimal)ProcedureHelper.GetReaderData<double>(reader, "IzbranoDDV"),
                            Marked = ProcedureHelper.GetReaderData<string>(reader, "acMarked"),
                            Total = (decimal)ProcedureHelper.GetReaderData<double>(reader, "Skupaj"),
                            Currency = ProcedureHelper.GetReaderData<string>(reader, "acCurrency"),
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prepared data for advance payment storno
        /// </summary>
        public List<PaMoveAdvancePaymentLinksResponse> AdvancePaymentStornoPreparedData(PaMoveAdvancePaymentLinksRequest data)
        {
            // The list stays empty if the temp table has no matching rows.
            List<PaMoveAdvancePaymentLinksResponse> result = new List<PaMoveAdvancePaymentLinksResponse>();

            // The temp table #lHE_MoveWizCloseAvans lives only in this connection's session. The
            // script, the procedure and the SELECT below must therefore all run before conn.Close.
            DbConnection conn = Context.Database.GetDbConnection();

            // create temp table #lHE_MoveWizCloseAvans in database
            string source = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveWizCloseAvans");
            source = source.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
            StockProceduresHelper.ExecuteSqlQueryScript(conn, source);

            using (var command = conn.CreateCommand())
            {
                command.CommandText = "pHE_AdvancePaymentStornoPreparedData";
                command.CommandType = CommandType.StoredProcedure;
                // The procedure filter here holds only the date bound: Date as yyyyMMdd, or the
                // current date when Date is null. Subject and key are applied afterwards in the
                // SELECT.
                command.Parameters.Add(new SqlParameter("@p_cFIlter", " G.adDate <= '" + (data.Date.HasValue ? data.Date.Value.ToString("yyyyMMdd") : DateTime.Now.ToString("yyyyMMdd")) + "'"));
                command.Parameters.Add(new SqlParameter("@p_cVatType", "In"));
                // DBNull.Value is passed so the procedure gets an explicit SQL NULL document type
                // rather than a value.
                command.Parameters.Add(new SqlParameter("@p_cDocType", DBNull.Value));
                command.Parameters.Add(new SqlParameter("@p_cKey", !string.IsNullOrEmpty(data.AcKey) ? data.AcKey : string.Empty));
                // The rate date is sent as a yyyyMMdd string when present, and as SQL NULL
                // otherwise. The value is cast to object so both branches of the conditional have
                // the same type.
                command.Parameters.Add(new SqlParameter("@p_cDateRate", data.DateRate.HasValue ? (object)data.DateRate.Value.ToString("yyyyMMdd") : DBNull.Value));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();

                var command2 = conn.CreateCommand();
                // The rows are limited to the requested subject, and the request's own key is
                // excluded. DISTINCT drops duplicate rows the procedure may have written. A null
                // Subject or AcKey is compared as an empty string.
                command2.CommandText = "select distinct * from #lHE_MoveWizCloseAvans where acSubjekt = @subject and acKey != @key order by acKey";
                command2.Parameters.Add(new SqlParameter("@subject", data.Subject ?? string.Empty));
                command2.Parameters.Add(new SqlParameter("@key", data.AcKey ?? string.Empty));
                using (var reader = command2.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Only the columns needed for a reversal are mapped here. SDCTime is
                            // checked for DBNull first and becomes null in that case, while the
                            // other fields go through ProcedureHelper.GetReaderData.
                            result.Add(new PaMoveAdvancePaymentLinksResponse()
                            {
                                AcKey = ProcedureHelper.GetReaderData<string>(reader, "acKey"),
                                Date = ProcedureHelper.GetReaderData<DateTime>(reader, "adDate"),
                                Total = (decimal)ProcedureHelper.GetReaderData<double>(reader, "Skupaj"),
                                Currency = ProcedureHelper.GetReaderData<string>(reader, "acCurrency"),
                                Subject = ProcedureHelper.GetReaderData<string>(reader, "acSubjekt"),
                                SDC = ProcedureHelper.GetReaderData<string>(reader, "acSDC"),
                                SDCTime = (!reader.IsDBNull(reader.GetOrdinal("adSDCTime"))) ? (DateTime?)reader.GetDateTime(reader.GetOrdinal("adSDCTime")) : null
                            });
                        }
                    }
                }
            }

            // Closing ends the session's temp table, so the next call can create it again.
            conn.Close();

            return result;
        }

        /// <summary>
        /// Izračuna preostalo vrednost predračuna, ki sme biti porabljena
        /// </summary>
        /// <param name="acKey">Ključ predračuna</param>
        public decimal MovePrePayOpen(string acKey)
        {
            // The zero start value is returned only if reading the output yields it. There is no
            // catch block, so database errors reach the caller.
            decimal result = 0;

            DbConnection conn = Context.Database.GetDbConnection();
            using (var command = conn.CreateCommand())
            {
                command.CommandText = "pHE_MovePrePayOpen";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@p_cKey", acKey));
                // The output is typed as SQL money, and the value is read back as decimal after
                // execution.
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_nAmount_Open", SqlDbType.Money, parameterDirection: ParameterDirection.Output));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();
                result = ProcedureHelper.GetParameterData<decimal>(command, "@p_nAmount_Open");
            }
            conn.Close();
            return result;
        }

        /// <summary>
        /// Advanced payment confirmation
        /// </summary>
        /// <param name="data">PaAdvancePaymentConfirmation</param>
        /// <param name="userId">UserID</param>
        /// <returns>PaAdvancePaymentConfirmationResponse</returns>
        public PaAdvancePaymentConfirmationResponse AdvancePaymentConfirmation(PaAdvancePaymentConfirmation data, int userId)
        {
            // Created before the try so the catch block can return it with Error set.
            var responseArgs = new PaAdvancePaymentConfirmationResponse();

            DbConnection conn = Context.Database.GetDbConnection();
            try
            {
                using (var command = conn.CreateCommand())
                {

                    #region Pripravi ppa_temp_table_create_text in jo poženi

                    // The temp table is created on the same connection that
                    // GetMoveAdvancePaymentLinkItems and the UPDATE statements use, because
                    // #lHE_MoveAdvanceLink exists only in that session.
                    string source = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveAdvanceLink");
                    source = source.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                    StockProceduresHelper.ExecuteSqlQueryScript(conn, source);

                    #endregion

                    // Called only to fill the temp table, and its returned list is discarded. Note
                    // the crossed mapping: data.RequestType becomes Type and data.Type becomes
                    // InvoiceType, so data.Type "I" selects the receiver filter and an empty VAT
                    // argument.
                    GetMoveAdvancePaymentLinkItems(command, conn, new PaMoveAdvancePaymentLinksRequest() { AcKey = data.AcKey, Date = data.Date, DocType = data.DocType, Type = data.RequestType, Subject = data.Subject, InvoiceType = data.Type });

                    // One UPDATE command is reused for every item. Its parameters are cleared each
                    // time because adding @selected and the others again would repeat the same
                    // names.
                    var updateCommand = conn.CreateCommand();
                    data.Items.ForEach(apItem =>
                    {
                        // Only items marked "T" overwrite their row's selected amounts, tax, VAT
                        // base and mark. Rows for unmarked items keep the values the procedure
                        // wrote. An item with a null AcKey is matched against an empty key.
                        if (apItem.Marked == "T")
                        {
                            updateCommand.CommandText = "UPDATE [#lHE_MoveAdvanceLink] SET Izbrano = @selected, IzbranoDDV = @selectedTax, acMarked = @marked, anVATBase = @vatBase WHERE acKey = @key";
                            updateCommand.Parameters.Clear();
                            updateCommand.Parameters.Add(new SqlParameter("@selected", apItem.Selected));
                            updateCommand.Parameters.Add(new SqlParameter("@selectedTax", apItem.SelectedTax));
                            updateCommand.Parameters.Add(new SqlParameter("@marked", apItem.Marked));
                            updateCommand.Parameters.Add(new SqlParameter("@vatBase", apItem.VatBase));
                            updateCommand.Parameters.Add(new SqlParameter("@key", apItem.AcKey ?? string.Empty));
                            updateCommand.ExecuteNonQuery();
                        }
                    });



                    // The same command object is reused for the confirmation procedure.
                    // Parameters.Clear removes the six parameters GetMoveAdvancePaymentLinkItems
                    // added before the new set is built.
                    command.CommandText = "pHE_AdvancePaymentConfirmation";
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.Clear();
                    command.Parameters.Add(new SqlParameter("@p_cType", data.Type));
                    command.Parameters.Add(new SqlParameter("@p_cDocType", data.DocType));
                    command.Parameters.Add(new SqlParameter("@p_cDocTypeNegAdvPay", string.IsNullOrEmpty(data.DocTypeNegAdvPay) ? string.Empty : data.DocTypeNegAdvPay));
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                    command.Parameters.Add(new SqlParameter("@p_cError", data.Error));
                    // The FX rate is fixed at 1, and the rate date is the document date. The
                    // source VAT code is empty and the reconfiguration flag is "F".
                    command.Parameters.Add(new SqlParameter("@p_nFXRate", 1));
                    command.Parameters.Add(new SqlParameter("@p_dRateDate", data.Date));
                    command.Parameters.Add(new SqlParameter("@p_cVatCodeSource", string.Empty));
                    command.Parameters.Add(new SqlParameter("@p_cIsReconfig", "F"));
                    command.Parameters.Add(new SqlParameter("@p_nUserId", userId));

                    // Seven outputs are declared, but only the negative advance payment key list
                    // and its minimum and maximum keys are read back below. The row counts and the
                    // deleted-key range are not used.
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_nNegAdvPayRowCnt", SqlDbType.Int, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cNegAdvPayKeyList", SqlDbType.VarChar, 4000, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cNegAdvPayMinKey", SqlDbType.VarChar, 13, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cNegAdvPayMaxKey", SqlDbType.VarChar, 13, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_nDelNegAdvPayRowCnt", SqlDbType.Int, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cDelNegAdvPayMinKey", SqlDbType.VarChar, 13, parameterDirection: ParameterDirection.Output));
                    command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cDelNegAdvPayMaxKey", SqlDbType.VarChar, 13, parameterDirection: ParameterDirection.Output));

                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    // The procedure reads the rows just updated in #lHE_MoveAdvanceLink from this
                    // same session.
                    command.ExecuteNonQuery();

                    // The key outputs are 13 characters and the list is 4000. The list is returned
                    // as FormattedList in the form the procedure writes it.
                    responseArgs.MinAcKey = ProcedureHelper.GetParameterData<string>(command, "@p_cNegAdvPayMinKey");
                    responseArgs.MaxAcKey = ProcedureHelper.GetParameterData<string>(command, "@p_cNegAdvPayMaxKey");
                    responseArgs.FormattedList = ProcedureHelper.GetParameterData<string>(command, "@p_cNegAdvPayKeyList");
                }

                conn.Close();

                return responseArgs;
            }
            catch (Exception ex)
            {
                // Any failure in the table setup, the updates or the procedure becomes the
                // response's Error message.
                responseArgs.Error = ex.Message;
                return responseArgs;
            }
        }


        /// <summary>
        /// Change Move currency
        /// </summary>
        /// <param name="data">ChangeMoveCurrency</param>
        /// <param name="userId">UserID</param>
        /// <param name="companyCurrency">CompanyCurrency</param>
        /// <returns>MoveGetOutSumResponse</returns>
        public MoveGetOutSumResponse ChangeMoveCurrency(ChangeMoveCurrencyRequest data, int userId, string companyCurrency)
        {
            // There is no try block here, so exceptions from the lookup, the procedure or the sum
            // calculation reach the caller.
            var returnValue = new MoveGetOutSumResponse();

            DbConnection conn = Context.Database.GetDbConnection();
            // The document type navigation is loaded because its AcType is passed to the
            // procedure. SingleOrDefault throws if more than one move has the key.
            THeMove move = DbEntitySet
                        .Include(i => i.AcDocTypeNavigation)
                        .SingleOrDefault(x => x.AcKey == data.AcKey);

            using (var command = conn.CreateCommand())
            {
                // The old and new currencies and the calculation type come from the request. The
                // date, rounding, FX rate, receiver, way of sale and type come from the stored
                // move.
                command.CommandText = "pHE_MoveCurrChg";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@nUserID", userId));
                command.Parameters.Add(new SqlParameter("@cKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@cCurrOld", data.OldCurrency));
                command.Parameters.Add(new SqlParameter("@cCurrNew", data.Currency));
                command.Parameters.Add(new SqlParameter("@cTypeCalc", data.Type));
                command.Parameters.Add(new SqlParameter("@dhDate", move.AdDate));
                command.Parameters.Add(new SqlParameter("@nhRoundT", move.AnRoundItem));
                command.Parameters.Add(new SqlParameter("@nhTecaj", move.AnFxrate));
                command.Parameters.Add(new SqlParameter("@chReceiver", move.AcReceiver));
                command.Parameters.Add(new SqlParameter("@chWayOfSale", move.AcWayOfSale));
                command.Parameters.Add(new SqlParameter("@chType", move.AcDocTypeNavigation.AcType));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();

                // The totals are read after the currency change has run, in the new currency,
                // which the move loaded above does not hold yet.
                var docTypeSettings = Context.VPaSetDocType.FirstOrDefault(x => x.AcDocType == move.AcDocType);
                // The sums are taken in data.Currency, the currency just set, with companyCurrency
                // as the invoice currency and the document type settings found for the move's
                // type.
                returnValue = InvoiceSumsProceduresHelper.InvoiceGetOutSum(Context.Database.GetDbConnection(), "pHE_MoveGetOutSum76a", new MoveGetOutSumRequest
                {
                    AcKey = move.AcKey,
                    Currency = data.Currency,
                    DocType = move.AcDocType,
                    RoundItem = move.AnRoundItem,
                    RoundValue = move.AnRoundValue,
                    IsMove = true,
                    InvoiceCurrency = companyCurrency
                }, docTypeSettings, userId);
            }

            // Closes the context's connection, which the sum helper was also given.
            conn.Close();

            return returnValue;
        }


        /// <summary>
        /// Recalculate Move with fxrate
        /// </summary>
        /// <param name="data">ChangeInvoiceFxRate</param>
        /// <param name="userId">UserID</param>
        /// <param name="companyCurrency">CompanyCurrency</param>
        /// <returns>MoveGetOutSumResponse</returns>
        public MoveGetOutSumResponse RecalculateMoveWithFxRate(ChangeInvoiceFxRate data, int userId, string companyCurrency)
        {
            // Like ChangeMoveCurrency, this runs without a try block and returns the totals that
            // InvoiceGetOutSum calculates.
            var returnValue = new MoveGetOutSumResponse();
            DbConnection conn = Context.Database.GetDbConnection();
            // The move is loaded with its document type so AcType can be passed as @cIzrProdCene
            // below.
            THeMove move = DbEntitySet
                        .Include(i => i.AcDocTypeNavigation)
                        .SingleOrDefault(x => x.AcKey == data.AcKey);

            using (var command = conn.CreateCommand())
            {
                // The new FX rate and date come from the request, while the rounding comes from
                // the stored move. The procedure recalculates the move with these values.
                command.CommandText = "pHE_MoveItemOutPVHeadVar";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@cKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@cIzrProdCene", move.AcDocTypeNavigation.AcType));
                command.Parameters.Add(new SqlParameter("@dDate", data.Date));
                command.Parameters.Add(new SqlParameter("@nRoundT", move.AnRoundItem));
                command.Parameters.Add(new SqlParameter("@nTecaj", data.FxRate));
                command.Parameters.Add(new SqlParameter("@nUserId", userId));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();
                var docTypeSettings = Context.VPaSetDocType.FirstOrDefault(x => x.AcDocType == move.AcDocType);

                // Unlike ChangeMoveCurrency, the sums are requested in the move's stored currency,
                // since only the rate changed. The move was loaded before the procedure ran, so
                // its header values here are the ones from before the recalculation.
                returnValue = InvoiceSumsProceduresHelper.InvoiceGetOutSum(Context.Database.GetDbConnection(), "pHE_MoveGetOutSum76a", new MoveGetOutSumRequest
                {
                    AcKey = move.AcKey,
                    Currency = move.AcCurrency,
                    DocType = move.AcDocType,
                    RoundItem = move.AnRoundItem,
                    RoundValue = move.AnRoundValue,
                    IsMove = true,
                    InvoiceCurrency = companyCurrency
                }, docTypeSettings, userId);
            }

            // Closes the shared connection after both the procedure and the sum calculation have
            // used it.
            conn.Close();

            return returnValue;
        }
    }
}
