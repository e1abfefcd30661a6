/*
 * Runs the database side of advance-payment cancellation, document linking and posting lookups
 * through the context's single connection. The three wizard-style methods follow the same order:
 * build session temp tables from creation text fetched with StockProceduresHelper.GetScript, fill
 * them with a stored procedure, mark the chosen rows with an UPDATE, run a second procedure, and
 * read the result rows back. That order matters because each procedure reads and writes the
 * #lHE_... tables that the earlier steps created on the same session. The remaining methods run
 * embedded SQL resources through SpCall and map the rows into response models. Every
 * connection-using method closes the connection in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApi.Contracts.Enums;
using LanreVex.WebApiDomain.Extensions;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using LanreVex.WebApiDomain.Resources;

namespace LanreVex.WebApiDomain.Managers
{
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager
    {
        /// <summary>
        /// Clears the work tables and rebuilds #lHE_MoveWizCloseAvans. It then fills that table
        /// with pHE_AdvancePaymentStornoPreparedData, copies the caller's per-item choices into it,
        /// and runs pHE_AdvancePaymentStorno. The procedure's status and error outputs become the
        /// response. Only when the status is "T" does the method write anPaid2 back to tHE_Move and
        /// collect the generated document keys from #lHE_MoveWizCloseAvansH2.
        /// </summary>
        public InvoiceCancelResponseData AdvancePaymentCancel(AdvancePaymentCancel data, int userId)
        {
            InvoiceCancelResponseData response = new InvoiceCancelResponseData();

            // Every step below shares one connection because the #lHE_... temp tables are per
            // session. The procedures can only see rows written earlier on the same session.
            // The context owns this connection: it is closed when done, not disposed.
            DbConnection conn = Context.Database.GetDbConnection();
            try
            {

                #region "Ciscenje temp tables"

                // Each table is dropped if it exists and then recreated with "select * into ...
                // where 1=2". That copies the column layout of tHE_Move or tHE_MoveItem but no
                // rows, so every call starts with empty tables even if an earlier call on this
                // session left some behind.
                StockProceduresHelper.ExecuteSqlQueryScript(conn, @"if not Object_ID('tempdb..#lHE_MoveWizCloseAvansH1') is null
                    DROP TABLE #lHE_MoveWizCloseAvansH1
                    select * into #lHE_MoveWizCloseAvansH1 from tHE_Move where 1=2

                    if not Object_ID('tempdb..#lHE_MoveWizCloseAvansH2') is null
                    DROP TABLE #lHE_MoveWizCloseAvansH2
                    select * into #lHE_MoveWizCloseAvansH2 from tHE_Move where 1=2

                    if not Object_ID('tempdb..#lHE_MoveWizCloseAvansH3') is null
                    DROP TABLE #lHE_MoveWizCloseAvansH3
                    select * into #lHE_MoveWizCloseAvansH3 from tHE_Move where 1=2

                    if not Object_ID('tempdb..#lHE_MoveWizCloseAvansP1') is null
                    drop table #lHE_MoveWizCloseAvansP1
                    select * into #lHE_MoveWizCloseAvansP1 from tHE_MoveItem where 1=2

                    if not Object_ID('tempdb..#lHE_MoveWizCloseAvansP2') is null
                    drop table #lHE_MoveWizCloseAvansP2
                    select * into #lHE_MoveWizCloseAvansP2 from tHE_MoveItem where 1=2

                    if not Object_ID('tempdb..#lHE_MoveWizCloseAvansPot2') is null
                    drop table #lHE_MoveWizCloseAvansPot2
                    select * into #lHE_MoveWizCloseAvansPot2 from tHE_MoveItem where 1=2");

                #endregion

                #region "Priprema storna avansa"

                // The creation text is flattened to one line, with line breaks and tabs removed,
                // before it runs.
                var storno = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveWizCloseAvans");
                storno = storno.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, storno);

                using (DbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "pHE_AdvancePaymentStornoPreparedData";
                    command.CommandType = CommandType.StoredProcedure;

                    // The subject column depends on the direction: issuer for Issued, receiver
                    // otherwise. With subject "A'B" and Issued, the filter becomes "G.acIssuer =
                    // 'A''B' AND G.adDate <= '<yyyyMMdd>'". With an empty or null subject the
                    // prefix is empty, and only the date bound remains.
                    string subjectField = data.AdvancePaymentType == AdvancePaymentType.Issued ? "G.acIssuer" : "G.acReceiver";
                    string subjectFilter = string.IsNullOrEmpty(data.Subject) ? "" : subjectField + " = '" + EscapeSqlLiteral(data.Subject) + "' AND";

                    // The document type is passed empty at this step. The caller's DocType is used
                    // only by the storno procedure below.
                    command.Parameters.Add(new SqlParameter("@p_cDocType", string.Empty));
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_cDateRate", data.DateRate.ToString("yyyyMMdd")));
                    command.Parameters.Add(new SqlParameter("@p_cFilter", subjectFilter + " G.adDate <= '" + data.Date.ToString("yyyyMMdd") + "'"));
                    // The VAT type is "IN" only for issued advance payments and empty for any
                    // other type.
                    command.Parameters.Add(new SqlParameter("@p_cVatType", data.AdvancePaymentType == AdvancePaymentType.Issued ? "IN" : string.Empty));

                    // The helper calls may already have opened the connection. Calling Open on an
                    // open connection throws InvalidOperationException, so it is opened only when
                    // it is not already open.
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();
                }

                #endregion

                #region "AcMarked = T za H2"

                // Sends one UPDATE per item, matched on acKey. An item whose key has no row in the
                // temp table changes nothing. ForClosing is formatted with en-US so the decimal
                // separator is a dot: 1234.5 stays "1234.5" rather than "1234,5", which SQL would
                // read as two values.
                if (data.CancelItems != null && data.CancelItems.Count > 0)
                {
                    foreach (AdvancePaymentCancelItem item in data.CancelItems)
                    {
                        StockProceduresHelper.ExecuteSqlQueryScript(conn, $@"UPDATE #lHE_MoveWizCloseAvans
                                SET acMarked = '{EscapeSqlLiteral(item.Marked)}', anPaid2 = {item.ForClosing.ToString(CultureInfo.GetCultureInfo("en-US"))}, acCreateNewDoc = '{EscapeSqlLiteral(item.CreateNewDoc)}' WHERE acKey = '{EscapeSqlLiteral(item.AcKey)}'");
                    }
                }

                #endregion

                #region "Strniranje temp tables i generisanje storno dokumenta"

                using (DbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "pHE_AdvancePaymentStorno";
                    command.CommandType = CommandType.StoredProcedure;

                    // The type code passed to the procedure is "P" for Issued and "I" for any
                    // other advance-payment type.
                    command.Parameters.Add(new SqlParameter("@p_cDocType", data.DocType));
                    command.Parameters.Add(new SqlParameter("@p_cType", data.AdvancePaymentType == AdvancePaymentType.Issued ? "P" : "I"));
                    command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                    command.Parameters.Add(new SqlParameter("@p_cDateRate", data.DateRate.ToString("yyyyMMdd")));
                    command.Parameters.Add(new SqlParameter("@p_cError", string.Empty));
                    command.Parameters.Add(new SqlParameter("@p_nUserId", userId));
                    command.Parameters.Add(new SqlParameter("@p_cStatus", SqlDbType.VarChar, 2) { Direction = ParameterDirection.Output });
                    command.Parameters.Add(new SqlParameter("@p_cErrorMsg", SqlDbType.VarChar, 1024) { Direction = ParameterDirection.Output });

                    command.Parameters["@p_cStatus"].Value = "";
                    command.Parameters["@p_cErrorMsg"].Value = "";

                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();

                    // The first response object is replaced here. Success is true only when the
                    // status output equals "T" exactly. A DBNull output becomes an empty string
                    // through ToString, which gives Success false. Error is copied in every case
                    // and may be empty.
                    response = new InvoiceCancelResponseData
                    {
                        Success = command.Parameters["@p_cStatus"].Value.ToString() == "T",
                        Error = command.Parameters["@p_cErrorMsg"].Value.ToString()
                    };

                    if (response.Success)
                    {
                        if (data.CancelItems != null && data.CancelItems.Count > 0)
                        {
                            foreach (AdvancePaymentCancelItem item in data.CancelItems)
                            {
                                // Only items marked exactly "T" get their ForClosing amount
                                // written to tHE_Move. Any other mark stays in the temp table
                                // only. This runs only after a "T" status, so a failed storno
                                // leaves tHE_Move unchanged.
                                if (item.Marked == "T")
                                {
                                    StockProceduresHelper.ExecuteSqlQueryScript(conn, $@"UPDATE tHE_Move
                                        SET anPaid2 = {item.ForClosing.ToString(CultureInfo.GetCultureInfo("en-US"))} WHERE AcKey = '{EscapeSqlLiteral(item.AcKey)}'");
                                }
                            }
                        }


                        using (DbCommand command2 = conn.CreateCommand())
                        {
                            // Reads the generated documents in acKey order. acKeyView is whatever
                            // dbo.fPA_KeyRetParam returns for each key.
                            command2.CommandText = "select acKey, dbo.fPA_KeyRetParam(acKey) acKeyView from #lHE_MoveWizCloseAvansH2 order by acKey";

                            if (command2.Connection.State != ConnectionState.Open)
                            {
                                command2.Connection.Open();
                            }

                            List<string> documentNumbers = new List<string>();
                            using (DbDataReader reader = command2.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        documentNumbers.Add(!reader.IsDBNull(reader.GetOrdinal("acKeyView")) ? reader.GetString(reader.GetOrdinal("acKeyView")) : string.Empty);
                                        // AcKey is overwritten on every row, so it ends with the
                                        // key of the last row in acKey order. With no rows it is
                                        // never assigned.
                                        response.AcKey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty;
                                    }
                                }
                            }

                            // Joins the view keys with ", ". For example, rows with views "X1" and
                            // "X2" give "X1, X2", and no rows give an empty string.
                            response.AcKeyCopy = string.Join(", ", documentNumbers);
                        }


                    }

                    return response;
                }

                #endregion
            }
            finally
            {
                // Runs after the return inside try as well as on an exception, so the connection
                // is closed on every path.
                conn.Close();
            }
        }

        /// <summary>
        /// Loads the document and the one to connect, each with its items and document type. It
        /// builds the two link temp tables and fills them through SQL resources, marks the chosen
        /// positions, and runs pHE_DocumentsLinkWiz. It then returns the rows from VHe_ViewDocMove
        /// for the key pair. SingleOrDefault returns null when a key has no row and throws when a
        /// key matches more than one.
        /// </summary>
        public List<PaConnectionData> DocumentsLinkWiz(MoveDocumentLinkWiz data, int userId)
        {
            THeMove vezniDokument = DbEntitySet.Include(i => i.THeMoveItem).Include(i => i.AcDocTypeNavigation).SingleOrDefault(x => x.AcKey == data.AcKey);
            THeMove vezaniDokument = DbEntitySet.Include(i => i.THeMoveItem).Include(i => i.AcDocTypeNavigation).SingleOrDefault(x => x.AcKey == data.ConnectAcKey);

            // The context owns this connection: it is closed when done, not disposed.
            DbConnection conn = Context.Database.GetDbConnection();
            try
            {
                List<string> names = new List<string>
                {
                    StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveCreateLinkPos"),
                    StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveCreateLinkPosLink")
                };
                // Both creation scripts run before any fill step, because the fill scripts and the
                // procedure below expect both tables to exist.
                names.ForEach(x =>
                {
                    string script = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                    StockProceduresHelper.ExecuteSqlQueryScript(conn, script);
                });

                // With no source document, or one without items, its positions are not filled. The
                // procedure still runs against the empty table.
                if (vezniDokument != null && vezniDokument.THeMoveItem.Count > 0)
                {
                    string sql = string.Empty;
                    // The summary-and-internal script is used when one document has AcIsDoc "T"
                    // with AcTypeOfDoc "Z" and the other has AcIsDoc "F" with AcTypeOfDoc "M", in
                    // either order. Every other pair, or no connected document, uses the plain script.
                    if (vezniDokument.AcDocTypeNavigation != null
                        && vezaniDokument != null
                        && vezaniDokument.AcDocTypeNavigation != null
                        && ((vezniDokument.AcDocTypeNavigation.AcIsDoc == "T"
                                && vezniDokument.AcDocTypeNavigation.AcTypeOfDoc == "Z"
                                && vezaniDokument.AcDocTypeNavigation.AcIsDoc == "F"
                                && vezaniDokument.AcDocTypeNavigation.AcTypeOfDoc == "M")
                            ||
                            (vezniDokument.AcDocTypeNavigation.AcIsDoc == "F"
                                && vezniDokument.AcDocTypeNavigation.AcTypeOfDoc == "M"
                                && vezaniDokument.AcDocTypeNavigation.AcIsDoc == "T"
                                && vezaniDokument.AcDocTypeNavigation.AcTypeOfDoc == "Z")))
                    {
                        sql = SqlResourceHelper.GetResourceContent("Move.lHE_MoveCreateLinkPosSummaryAndInternal");
                    }
                    else
                    {
                        // This is the plain fill script, chosen for every document-type pair other
                        // than the one checked above.
                        sql = SqlResourceHelper.GetResourceContent("Move.lHE_MoveCreateLinkPos");
                    }

                    SpCall.WithContext(Context)
                        .WithSql(sql)
                        .WithParameter("AcKey", data.AcKey)
                        .ExecuteCommand();
                }

                if (vezaniDokument != null && vezaniDokument.THeMoveItem.Count > 0)
                {
                    // The link script gets both keys. The marking UPDATE below matches the same
                    // pair: acKey is the source and acLnkKey is the connected document.
                    string sql = SqlResourceHelper.GetResourceContent("Move.lHE_MoveCreateLinkPosLink");
                    SpCall.WithContext(Context)
                        .WithSql(sql)
                        .WithParameter("AcKey", data.AcKey)
                        .WithParameter("ConnectAcKey", data.ConnectAcKey)
                        .ExecuteCommand();

                    // Each ident passes through Convert.ToInt64, so only integers reach the IN
                    // list. A non-numeric ident throws FormatException before the update runs.
                    // Only the chosen positions of this key pair are checked; with none chosen
                    // there is nothing to check, and an empty IN list is not valid SQL.
                    if (data.Idents.Any())
                    {
                        StockProceduresHelper.ExecuteSqlQueryScript(conn,
                            $"UPDATE #lHE_MoveCreateLinkPosLink SET acChecked = 'T' WHERE acLnkKey = '{EscapeSqlLiteral(data.ConnectAcKey)}' AND acKey = '{EscapeSqlLiteral(data.AcKey)}' AND anNo in ({string.Join(",", data.Idents.Select(i => Convert.ToInt64(i, CultureInfo.InvariantCulture)))})");
                    }
                }

                // EF Core's GetDbConnection returns the context's connection object, so this is
                // the same connection as conn. The procedure therefore sees the temp tables built
                // above.
                using (DbCommand command = Context.Database.GetDbConnection().CreateCommand())
                {
                    command.CommandText = "pHE_DocumentsLinkWiz";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_cType", "0"));
                    command.Parameters.Add(new SqlParameter("@p_nUserId", userId));

                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();
                }

                using (DbCommand command = conn.CreateCommand())
                {
                    // The key pair is reversed in the view: its acKey is the connected document
                    // and acWhereKey is the source document.
                    command.CommandText = "select * from VHe_ViewDocMove WHERE acKey = '" + EscapeSqlLiteral(data.ConnectAcKey) + "' AND acWhereKey = '" + EscapeSqlLiteral(data.AcKey) + "'";

                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    List<PaConnectionData> rDataList = new List<PaConnectionData>();

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                rDataList.Add(new PaConnectionData
                                {
                                    Ackey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty,
                                    Aclnkkey = !reader.IsDBNull(reader.GetOrdinal("acWhereKey")) ? reader.GetString(reader.GetOrdinal("acWhereKey")) : string.Empty,
                                    Acvalue = !reader.IsDBNull(reader.GetOrdinal("anForPay")) ? reader.GetDecimal(reader.GetOrdinal("anForPay")).ToString() : string.Empty
                                });
                            }
                        }
                    }

                    return rDataList;
                }
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Builds #lHE_MoveCreateLinkHeaderLink and fills it with pHE_DocumentsLinkHeaderWizCollect
        /// for the key, subject and date range. It then returns every row without changing any of
        /// them. A null acChecked is reported as "F" and a null anForPay as zero.
        /// </summary>
        public List<MoveDocumentLinkHeaderItems> DocumentsLinkHeaderWiz(MoveDocumentLinkHeaderWiz data)
        {
            // The context owns this connection: it is closed when done, not disposed.
            DbConnection conn = Context.Database.GetDbConnection();
            try
            {
                string script = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveCreateLinkHeaderLink");
                script = script.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, script);

                using (DbCommand command = Context.Database.GetDbConnection().CreateCommand())
                {
                    command.CommandText = "pHE_DocumentsLinkHeaderWizCollect";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_cSubject", data.Subject));
                    command.Parameters.Add(new SqlParameter("@p_dDateFrom", data.DateFrom));
                    command.Parameters.Add(new SqlParameter("@p_dDateTo", data.DateTo));
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();
                }

                List<MoveDocumentLinkHeaderItems> rDataList = new List<MoveDocumentLinkHeaderItems>();
                using (DbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "select acChecked, acKey, dbo.fPA_KeyRetParam(acKey) as acKeyView, adDate, anForPay from #lHE_MoveCreateLinkHeaderLink";

                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                rDataList.Add(new MoveDocumentLinkHeaderItems
                                {
                                    AcKey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty,
                                    AcKeyView = !reader.IsDBNull(reader.GetOrdinal("acKeyView")) ? reader.GetString(reader.GetOrdinal("acKeyView")) : string.Empty,
                                    Checked = !reader.IsDBNull(reader.GetOrdinal("acChecked")) ? reader.GetString(reader.GetOrdinal("acChecked")) : "F",
                                    ForPay = !reader.IsDBNull(reader.GetOrdinal("anForPay")) ? reader.GetDecimal(reader.GetOrdinal("anForPay")) : decimal.Zero
                                });
                            }
                        }
                    }
                }
                // Closing here and again in the finally block does no harm, because Close on a
                // closed connection does nothing.
                conn.Close();

                return rDataList;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Collects candidates exactly as DocumentsLinkHeaderWiz does, then marks the requested
        /// documents with acChecked 'T'. It runs pHE_DocumentsLinkHeaderWizCreate and returns only
        /// the requested rows. The create procedure has to run after the marking UPDATE, because
        /// the marks in the temp table are the selection.
        /// </summary>
        public List<PaConnectionData> DocumentsLinkHeaderWizCreate(MoveDocumentLinkHeaderWiz data, int userId)
        {
            // The context owns this connection: it is closed when done, not disposed.
            DbConnection conn = Context.Database.GetDbConnection();
            try
            {
                string script = StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveCreateLinkHeaderLink");
                script = script.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, script);

                using (DbCommand command = Context.Database.GetDbConnection().CreateCommand())
                {
                    command.CommandText = "pHE_DocumentsLinkHeaderWizCollect";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_cSubject", data.Subject));
                    command.Parameters.Add(new SqlParameter("@p_dDateFrom", data.DateFrom));
                    command.Parameters.Add(new SqlParameter("@p_dDateTo", data.DateTo));
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();
                }

                // Each key is quoted and joined into an IN list. For example, Documents ["A",
                // "B'C"] becomes IN ('A','B''C'). A null Documents list makes Select throw
                // ArgumentNullException before any SQL runs.
                StockProceduresHelper.ExecuteSqlQueryScript(conn,
                    "UPDATE #lHE_MoveCreateLinkHeaderLink SET acChecked = 'T' WHERE acKey in ('" + string.Join("','", data.Documents.Select(EscapeSqlLiteral)) + "')");

                using (DbCommand command = Context.Database.GetDbConnection().CreateCommand())
                {
                    command.CommandText = "pHE_DocumentsLinkHeaderWizCreate";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_nUserId", userId));
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    command.ExecuteNonQuery();
                }

                using (DbCommand command = conn.CreateCommand())
                {
                    // The same IN list picks the rows to return, so any requested key missing from
                    // the collected candidates is simply absent from the result.
                    command.CommandText = "select * from #lHE_MoveCreateLinkHeaderLink WHERE acKey in ('" + string.Join("','", data.Documents.Select(EscapeSqlLiteral)) + "')";
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }

                    List<PaConnectionData> rDataList = new List<PaConnectionData>();

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                rDataList.Add(new PaConnectionData
                                {
                                    Ackey = !reader.IsDBNull(reader.GetOrdinal("acKey")) ? reader.GetString(reader.GetOrdinal("acKey")) : string.Empty,
                                    Aclnkkey = data.AcKey,
                                    Acvalue = !reader.IsDBNull(reader.GetOrdinal("anForPay")) ? reader.GetDecimal(reader.GetOrdinal("anForPay")).ToString() : string.Empty
                                });
                            }
                        }
                    }

                    return rDataList;
                }
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Runs the GetLinkedDocuments resource with the move key. ToList materializes the rows
        /// before sorting, so only the ordering and mapping happen in memory. LINQ's
        /// OrderByDescending is stable: rows with the same AdDate keep their query order, newest
        /// dates first. The mapping is deferred, so each enumeration of the result builds new
        /// PaLinkDoc objects.
        /// </summary>
        public IEnumerable<PaLinkDoc> GetLinkedDocuments(string moveKey)
        {
            string sql = SqlResourceHelper.GetResourceContent("Move.GetLinkedDocuments");

            IEnumerable<PaLinkDoc> documents = SpCall.WithContext(Context)
                .WithSql(sql)
                .WithParameter(MovePostingCode.MoveKeyParameter, moveKey)
                .Execute<PaLinkDocResult>()
                .ToList()
                .OrderByDescending(o => o.AdDate)
                .Select(q => new PaLinkDoc
                {
                    AcKey = q.AcKey,
                    AcDocType = q.AcDocType,
                    AcLnkKey = q.AcLnkKey,
                    AmountDoc = q.AmountDoc,
                    AmountMove = q.AmountMove,
                    Status = q.AcStatus,
                    Date = q.AdDate
                });

            return documents;
        }

        /// <summary>
        /// Follows the same pattern as GetLinkedDocuments: query by move key, materialize, order by
        /// Datum with the newest first, and map each field one-to-one into MoveTransItem.
        /// </summary>
        public IEnumerable<MoveTransItem> GetMoveTransItems(string moveKey)
        {
            string sql = SqlResourceHelper.GetResourceContent("ReceivedBills.GetMoveTransItems");

            IEnumerable<MoveTransItem> items = SpCall.WithContext(Context)
                .WithSql(sql)
                .WithParameter(MovePostingCode.MoveKeyParameter, moveKey)
                .Execute<MoveTransItemResult>()
                .ToList()
                .OrderByDescending(o => o.Datum)
                .Select(q => new MoveTransItem
                {
                    Datum = q.Datum,
                    Breme = q.Breme,
                    Dobro = q.Dobro,
                    Konto = q.Konto,
                    Temeljnica = q.Temeljnica,
                    Veza = q.Veza,
                    Zap = q.Zap
                });

            return items;
        }

        /// <summary>
        /// Only the first row counts. Status is true only when its AcStatus is exactly "T", and it
        /// is false for any other value or when there is no row.
        /// </summary>
        public StatusResponse GetMoveStatus(string moveKey)
        {
            string sql = SqlResourceHelper.GetResourceContent("ReceivedBills.GetMoveStatus");

            StatusResult status = SpCall.WithContext(Context)
                .WithSql(sql)
                .WithParameter(MovePostingCode.MoveKeyParameter, moveKey)
                .Execute<StatusResult>()
                .FirstOrDefault();

            return new StatusResponse
            {
                Status = status?.AcStatus == "T"
            };
        }

        /// <summary>
        /// Checks the status with the same resource GetMoveStatus uses, before posting. A missing
        /// row or a status other than "T" returns IsNonConfirmed without running the posting SQL.
        /// Otherwise the posting result is turned into the response by ToResponseModel.
        /// </summary>
        public MovePostingResponseModel MovePosting(string moveKey)
        {
            string sqlStatus = SqlResourceHelper.GetResourceContent("ReceivedBills.GetMoveStatus");
            string sql = SqlResourceHelper.GetResourceContent("ReceivedBills.MovePosting");

            StatusResult status = SpCall.WithContext(Context)
                .WithSql(sqlStatus)
                .WithParameter(MovePostingCode.MoveKeyParameter, moveKey)
                .Execute<StatusResult>()
                .FirstOrDefault();

            if (status?.AcStatus != "T")
            {
                return new MovePostingResponseModel
                {
                    IsNonConfirmed = true
                };
            }

            return SpCall.WithContext(Context)
                .WithSql(sql)
                .WithParameter(MovePostingCode.MoveKeyParameter, moveKey)
                .Execute<MovePostingResult>()
                .ToResponseModel();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// A'B becomes A''B. A null input returns null, which string concatenation and
        /// interpolation turn into an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
