/*
 * Carries out posting, cancellation, key lookup and price-class changes for moves, partly through
 * SQL scripts kept as resources and partly through stored procedures called over the context's own
 * database connection. The ADO.NET methods open that connection only when it is not already open
 * and close it once their work is done. CreatePositiveAndStornoDocCG and MoveChaPriceClass first
 * create session temp tables, then call a procedure that fills them, then read them back. Every
 * one of those steps passes the same conn, because a # table is visible only to the session that
 * created it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApi.Contracts.Enums;
using LanreVex.WebApiDomain.Extensions;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using WebApiLibs;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using LanreVex.WebApiDomain.Resources;

namespace LanreVex.WebApiDomain.Managers
{
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager
    {
        /// <summary>
        /// Knjizenje izdatih racuna
        /// </summary>
        public MovePostingResponseModel MoveIssuedPosting(string moveKey)
        {
            // Both scripts are loaded by resource name before any database call is made.
            string docStatusSql = SqlResourceHelper.GetResourceContent("ReceivedBills.GetMoveStatus");
            string movePostingSql = SqlResourceHelper.GetResourceContent("ReceivedBills.MoveIssuedPosting");
            // FirstOrDefault gives null when the status query returns no row, and the ?. operator
            // then makes the comparison below fail.
            var status = SpCall.WithContext(Context).WithSql(docStatusSql).WithParameter(MovePostingCode.MoveKeyParameter, moveKey).Execute<StatusResult>().FirstOrDefault();
            // Posting continues only for status "T"; any other status, and also a missing move,
            // returns IsNonConfirmed without running the posting script.
            if (status?.AcStatus != "T")
            {
                return new MovePostingResponseModel { IsNonConfirmed = true };
            }

            // The posting script's rows are converted by ToResponseModel into the same response
            // type used for the early return.
            return SpCall.WithContext(Context).WithSql(movePostingSql).WithParameter(MovePostingCode.MoveKeyParameter, moveKey).Execute<MovePostingResult>().ToResponseModel();
        }

        /// <summary>
        /// Runs the resource script only for its side effects; the TotalItemsResult rows it returns
        /// are discarded.
        /// </summary>
        private void CreateAdvancePaymentCancelTempTables()
        {
            string sql = SqlResourceHelper.GetResourceContent("AdvancePayment.MoveWizCloseAvans");
            SpCall.WithContext(Context).WithSql(sql).Execute<TotalItemsResult>();
        }

        /// <summary>
        /// Prepares temp tables, loads the move's positive items as cancellation candidates, calls
        /// pHE_CreatePositiveAndStornoDocCG and, on success, returns the rows the procedure wrote
        /// to #lHE_MoveItemAddStat.
        /// </summary>
        public List<InvoiceTransferStatistic> CreatePositiveAndStornoDocCG(InvoiceCreateNewAndCancelData data, int userId)
        {
            var result = new List<InvoiceTransferStatistic>();
            // EF Core hands back the context's existing connection rather than a new one, so every
            // command below shares its session.
            DbConnection conn = Context.Database.GetDbConnection();
            // Each creation script is fetched from the database through
            // ppa_temp_tables_create_text, keyed by table name.
            List<string> tempTableCreationQueries = new List<string>
            {
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemStorno"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemStornoSerialNo"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemStornoKosovnica"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemAddStat"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveOrdAddHead"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemInAdd"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SerialNoAdd"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveAdvanceLink")
            };

            // Flattens each script by removing Environment.NewLine (CRLF on Windows, LF elsewhere)
            // and tabs, then executes it on the shared connection.
            tempTableCreationQueries.ForEach(x =>
            {
                string sqlQueryScript = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, sqlQueryScript);
            });

            // Copies the move's items with anQty > 0 into #lHE_MoveItemStorno, marks each one with
            // abCheck 'T' and keeps anQty as anOrigQty; the inner join drops items whose acIdent
            // has no tHE_SetItem row.
            string moveItemInsertScript = "INSERT INTO #lHE_MoveItemStorno(abCheck, acKey, anNo, acIdent, acName, anQty, anPrice, anOrigQty,acSerialNo)\r\n                    SELECT 'T' as abCheck, MI.acKey, MI.anNo, MI.acIdent, MI.acName, MI.anQty, MI.anPrice, MI.anQty ,SI.acserialno \r\n                    FROM tHE_MoveItem MI JOIN tHE_SetItem SI on MI.acIdent = SI.acIdent WHERE MI.acKey = @p_cMoveKey and MI.anQty > 0";
            using (DbCommand insertCommand = conn.CreateCommand())
            {
                insertCommand.CommandText = moveItemInsertScript;
                // A null AcKey is sent as DBNull, and the comparison "= NULL" then matches no
                // rows, so nothing is inserted.
                insertCommand.Parameters.Add(new SqlParameter("@p_cMoveKey", (object)data.AcKey ?? DBNull.Value));

                // The connection is opened only if needed, so a connection the context already has
                // open is reused as is.
                if (insertCommand.Connection.State != ConnectionState.Open)
                {
                    insertCommand.Connection.Open();
                }

                insertCommand.ExecuteNonQuery();
            }

            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHE_CreatePositiveAndStornoDocCG";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@p_cDocTypeStorno", data.DocTypeCancel));
                command.Parameters.Add(new SqlParameter("@p_cDocTypePositive", data.DocTypePositive));
                command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                command.Parameters.Add(new SqlParameter("@p_nUserID", userId));
                // The four output parameters come back with sizes 13, 1024, 2 and 4000; their
                // values can be read only after ExecuteNonQuery.
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cKeyStorno", SqlDbType.NVarChar, 13, null, ParameterDirection.Output));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cKeyPositive", SqlDbType.NVarChar, 1024, null, ParameterDirection.Output));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cStatus", SqlDbType.NVarChar, 2, null, ParameterDirection.Output));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@p_cError", SqlDbType.NVarChar, 4000, null, ParameterDirection.Output));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();
                string status = ProcedureHelper.GetParameterData<string>(command, "@p_cStatus");
                string keyStorno = ProcedureHelper.GetParameterData<string>(command, "@p_cKeyStorno");

                // Statistics are read only when the status is "T" and a cancellation key came
                // back; in every other case the method returns an empty list.
                if (status == "T" && string.IsNullOrEmpty(keyStorno) == false)
                {
                    using (DbCommand statisticsCommand = conn.CreateCommand())
                    {
                        // This temp table was created above and filled by the procedure, so it
                        // must be read before the connection is closed.
                        statisticsCommand.CommandText = "select * from #lHE_MoveItemAddStat";

                        if (statisticsCommand.Connection.State != ConnectionState.Open)
                        {
                            statisticsCommand.Connection.Open();
                        }

                        using (DbDataReader dataReader = statisticsCommand.ExecuteReader())
                        {
                            if (dataReader.HasRows == true)
                            {
                                while (dataReader.Read())
                                {
                                    // Any NULL column is mapped to an empty string, so no field of
                                    // the statistic is ever null.
                                    result.Add(new InvoiceTransferStatistic
                                    {
                                        AcKey = dataReader.IsDBNull(dataReader.GetOrdinal("acKey")) == false ? dataReader.GetString(dataReader.GetOrdinal("acKey")) : string.Empty,
                                        AcKeyAdd = dataReader.IsDBNull(dataReader.GetOrdinal("acKeyAdd")) == false ? dataReader.GetString(dataReader.GetOrdinal("acKeyAdd")) : string.Empty,
                                        AcTransferType = dataReader.IsDBNull(dataReader.GetOrdinal("acTransferType")) == false ? dataReader.GetString(dataReader.GetOrdinal("acTransferType")) : string.Empty,
                                        AcError = dataReader.IsDBNull(dataReader.GetOrdinal("acError")) == false ? dataReader.GetString(dataReader.GetOrdinal("acError")) : string.Empty,
                                        AcComment = dataReader.IsDBNull(dataReader.GetOrdinal("acComment")) == false ? dataReader.GetString(dataReader.GetOrdinal("acComment")) : string.Empty
                                    });
                                }
                            } 
                        }
                    }   
                }
            }

            // Closed only after all reads are finished, because the temp tables go with the
            // session.
            conn.Close();

            return result;
        }

        /// <summary>
        /// Passes the JSON for the given key to pHE_UpdateResponse_RS.
        /// </summary>
        public async Task<bool> UpdateFiscDataJsonRS(string acKey, string json)
        {
            DbConnection conn = Context.Database.GetDbConnection();

            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHE_UpdateResponse_RS";
                command.CommandType = CommandType.StoredProcedure;
                
                command.Parameters.Add(new SqlParameter("@p_cKey", acKey));
                command.Parameters.Add(new SqlParameter("@p_cJSON", json));
                
                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                // The scalar result is ignored; a database error is thrown from here, so reaching
                // the return below means the call completed.
                await command.ExecuteScalarAsync();
            }

            conn.Close();

            // Always true once the procedure has run, so the value carries no extra information.
            return true;
        }

        public string MoveGetNewKey(string docType, DateTime date)
        {
            // Overwritten by the output value after the call.
            string outAcKey = string.Empty;
            DbConnection conn = Context.Database.GetDbConnection();

            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHE_MoveGetNewKey";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@cPoslDog", docType));
                command.Parameters.Add(new SqlParameter("@dDatum", date));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@cKljuc", SqlDbType.NVarChar, 13, null, ParameterDirection.Output));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();

                outAcKey = ProcedureHelper.GetParameterData<string>(command, "@cKljuc");
            }
            conn.Close();

            return outAcKey;
        }

        public string GetRefNo(string acKey)
        {
            string outRefNo = string.Empty;
            DbConnection conn = Context.Database.GetDbConnection();

            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHE_GetRefNo";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@cKey", acKey));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@cRefNo", SqlDbType.NVarChar, 35, null, ParameterDirection.Output));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();

                outRefNo = ProcedureHelper.GetParameterData<string>(command, "@cRefNo");
            }
            conn.Close();

            return outRefNo;
        }

        /// <summary>
        /// Runs pHE_MoveChaPriceClass and then lists every price it changed, read from
        /// #lHE_ChangedPrice.
        /// </summary>
        public MoveChaPriceClassResponse MoveChaPriceClass(ChangePriceClassRequest data, int userId)
        {
            var result = new MoveChaPriceClassResponse();
            DbConnection conn = Context.Database.GetDbConnection();
            // Only #lHE_ChangedPrice is needed; it must exist before the procedure runs so that
            // the procedure can write into it.
            List<string> tempTableCreationQueries = new List<string>
            {
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_ChangedPrice")
            };

            tempTableCreationQueries.ForEach(x =>
            {
                string sqlQueryScript = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, sqlQueryScript);
            });

            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHE_MoveChaPriceClass";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@cTip", data.Type));
                command.Parameters.Add(new SqlParameter("@nUserId", userId));
                command.Parameters.Add(new SqlParameter("@cKljuc", data.AcKey));
                command.Parameters.Add(new SqlParameter("@cPartner", data.Subject));
                command.Parameters.Add(new SqlParameter("@cSkladisce", data.Warehouse));
                command.Parameters.Add(new SqlParameter("@cCenRazred", data.PriceRate));
                command.Parameters.Add(new SqlParameter("@cValuta", data.Currency));
                command.Parameters.Add(new SqlParameter("@dDatum", data.Date));
                command.Parameters.Add(new SqlParameter("@cRMAKup", data.RMAKup));
                command.Parameters.Add(new SqlParameter("@p_DateInv", data.DateInv));
                // The loyalty time is the server's local clock at call time, not a value taken
                // from the request.
                command.Parameters.Add(new SqlParameter("@p_dLoyaltyDateTime", DateTime.Now));
                command.Parameters.Add(ProcedureHelper.CreateParameter("@cIsPriceUpdated", SqlDbType.Char, 1, null, ParameterDirection.Output));

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                command.ExecuteNonQuery();
                // True only for "T"; DBNull, "F" or any other value gives false.
                result.IsPriceUpdated = command.Parameters["@cIsPriceUpdated"].Value != DBNull.Value ? command.Parameters["@cIsPriceUpdated"].Value.ToString() == "T" : false;
            }

            // A second command on the same open connection, so it still sees the temp table the
            // procedure filled.
            using (DbCommand command = conn.CreateCommand())
            {
                // The join with tHE_SetItem adds the item name; changed rows whose acIdent has no
                // match there are left out.
                command.CommandText = "select A.acKey, A.anNo, A.acIdent, B.acName, A.anpriceOld, A.anPriceNew from #lHE_ChangedPrice A join tHE_SetItem B on A.acIdent = B.acIdent";

                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                var changedPriceIdent = new List<MoveChaPriceClassIdent>();

                using (DbDataReader dataReader = command.ExecuteReader())
                {
                    if (dataReader.HasRows == true)
                    {
                        while (dataReader.Read())
                        {
                            changedPriceIdent.Add(new MoveChaPriceClassIdent
                            {
                                AcKey = dataReader.IsDBNull(dataReader.GetOrdinal("acKey")) == false ? dataReader.GetString(dataReader.GetOrdinal("acKey")) : string.Empty,
                                AnNo = dataReader.IsDBNull(dataReader.GetOrdinal("anNo")) == false ? dataReader.GetInt32(dataReader.GetOrdinal("anNo")) : 0,
                                Ident = dataReader.IsDBNull(dataReader.GetOrdinal("acIdent")) == false ? dataReader.GetString(dataReader.GetOrdinal("acIdent")) : string.Empty,
                                Name = dataReader.IsDBNull(dataReader.GetOrdinal("acName")) == false ? dataReader.GetString(dataReader.GetOrdinal("acName")) : string.Empty,
                                PriceOld = dataReader.IsDBNull(dataReader.GetOrdinal("anPriceOld")) == false ? (decimal)dataReader.GetDouble(dataReader.GetOrdinal("anPriceOld")) : 0m,
                                PriceNew = dataReader.IsDBNull(dataReader.GetOrdinal("anPriceNew")) == false ? (decimal)dataReader.GetDouble(dataReader.GetOrdinal("anPriceNew")) : 0m
                            });
                        }
                    }
                }

                // Idents is set only when at least one row was read, so with no changed prices it
                // keeps whatever the response type gives it by default.
                if (changedPriceIdent != null && changedPriceIdent.Count() > 0)
                {
                    result.Idents = changedPriceIdent;
                }
                
                // Closed inside the using block, after the reader has been disposed and before the
                // result is returned.
                conn.Close();

                return result;
            }
        }
    }
}
