/*
 * Runs database work for move documents: stored procedures that recompute posted sums, test
 * periods, create and confirm price-change documents, and search and confirm inventory, plus
 * scalar-function checks and one paged LINQ list of price-change documents. Most methods build a
 * command on the context's own connection from Context.Database.GetDbConnection(), open it only
 * when it is not already open, and execute. The confirm and inventory-state methods first fetch
 * creation scripts through StockProceduresHelper and run them on that same connection object, then
 * run the procedure on it and close it. Boolean options reach the procedures as "T"/"F" strings.
 * Failures surface differently per method: null, false or error text from some, thrown exceptions
 * from the others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApi.Contracts.Models;
using LanreVex.WebApiDomain.Extensions;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using LanreVex.WebApiDomain.ProcedureModels;

namespace LanreVex.WebApiDomain.Managers
{
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager, IBaseManager<THeMove>
	{
		// Update the posted amount in document
		public void MoveUpdateSum(string ackey, int clerk)
		{
            // The using block disposes only the command; the connection belongs to the EF Core
            // context and is left open after this method returns.
            using (DbCommand cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pHE_MoveSetSum";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@cKljuc", ackey));
                cmd.Parameters.Add(new SqlParameter("@nUserId", clerk));

                // ADO.NET throws if Open is called on a connection that is already open, so the
                // state is checked first; the same guard is repeated in every method here.
                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }

                // Only the side effect is wanted; no rows or return value from the procedure are
                // read.
                cmd.ExecuteNonQuery();
            }
        }

		// Update the posted amount in document for received bills
		public void MoveUpdateSumReceivedBills(string ackey, string wayOfSale, int clerk)
		{
            using (DbCommand cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pHE_MoveSetInSum";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@cKljuc", ackey));
                cmd.Parameters.Add(new SqlParameter("@cNacProdaje", wayOfSale));
                // This flag is always passed as the fixed value F; callers cannot change it.
                cmd.Parameters.Add(new SqlParameter("@cPotrjeneCene", "F"));
                cmd.Parameters.Add(new SqlParameter("@nUserId", clerk));

                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }

                cmd.ExecuteNonQuery();
            }
        }
		
		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an ITheMoveManager
		/// reference.
		/// </summary>
		InvoiceProcedureResponse ITheMoveManager.TestAllPeriods(string ackey, int userId)
        {
            try
            {
                using (DbCommand cmd = Context.Database.GetDbConnection().CreateCommand())
                {
                    cmd.CommandText = "pHE_TestAllPeriods";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@p_cKey", ackey));
                    cmd.Parameters.Add(new SqlParameter("@p_nUserId", userId));
                    // Status and error come back through output parameters sized 2 and 1024
                    // characters.
                    var pStatus = new SqlParameter("@p_cStatus", SqlDbType.VarChar, 2) { Direction = ParameterDirection.Output };
                    cmd.Parameters.Add(pStatus);
                    var pError = new SqlParameter("@p_cError", SqlDbType.VarChar, 1024) { Direction = ParameterDirection.Output };
                    cmd.Parameters.Add(pError);
                    cmd.Parameters["@p_cStatus"].Value = "";
                    cmd.Parameters["@p_cError"].Value = "";

                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    cmd.ExecuteNonQuery();

                    // The outputs are read only after ExecuteNonQuery; if the procedure leaves one
                    // unset its Value is DBNull, whose ToString gives an empty string.
                    return new InvoiceProcedureResponse()
                    {
                        AcKey = ackey,
                        Status = cmd.Parameters["@p_cStatus"].Value.ToString(),
                        Error = cmd.Parameters["@p_cError"].Value.ToString()
                    };
                }
            }
            catch (Exception)
            {
                // Any failure, including opening the connection, collapses to null, so callers
                // must check for null rather than catch.
                return null;
            }
        }

        /// <summary>
        /// Turns one free-text Keywords value into several alternative matches (raw key prefix, key
        /// without separators, formatted key, date, issuer, receiver), restricts by document type,
        /// then applies the shared filter, date, sort and paging extensions.
        /// </summary>
        PagedResult<THeMove> ITheMoveManager.GetPriceChangeList(PaMoveListRequest data)
        {
            var searchValue = SearchFilterHelper.GetSearchValue(data.Keywords);
            // Strips dashes and percent signs so a typed key such as "24-100-0001" also matches a
            // stored prefix "241000001".
            var ackey = data.Keywords?.Replace("-", string.Empty).Replace("%", string.Empty);
            var tmpFormatedAcKey = AcKeyHelper.Format(data.Keywords);
            // Upper-casing lets the formatted key be compared case-insensitively with
            // x.AcKey.ToUpper(); a null or empty format result is kept as is.
            var formatedAcKeyUpper = !string.IsNullOrEmpty(tmpFormatedAcKey) ? AcKeyHelper.Format(data.Keywords).ToUpper() : tmpFormatedAcKey;
            var searchDateTime = FilteringExtensions.GetDateTimeValue(data.Keywords);

            // Lower-cased once here so the issuer and receiver Contains checks below are
            // case-insensitive.
            var keywordsLower = data.Keywords != null ? data.Keywords.ToLower() : string.Empty;

            // Filled only when no DocType is requested; with an explicit DocType the list stays
            // empty and is not consulted, because the filter then compares AcDocType directly.
            List<string> priceChangeDocTypes = new List<string>();
            if (data.DocType == null)
            {
                this._documentTypeManager.GetPriceChangeDocumentTypes().ToList().ForEach(type =>
                {
                    priceChangeDocTypes.Add(type.AcDocType);
                });
            }

            // The keyword block applies only when Keywords is non-empty and the search value has
            // no "%"; otherwise it is simply true. For Keywords "abc" a move matches if its key
            // starts with "abc", or issuer or receiver contains "abc". The document-type condition
            // applies in every case.
            Expression<Func<THeMove, bool>> filterSearch = x =>
                (!string.IsNullOrEmpty(data.Keywords) && !searchValue.Contains("%") ? (
                       x.AcKey.StartsWith(data.Keywords)
                    || x.AcKey.StartsWith(ackey)
                    || x.AcKey.ToUpper() == formatedAcKeyUpper
                    || (searchDateTime.HasValue ? x.AdDate == searchDateTime : false)
                    || (!string.IsNullOrEmpty(x.AcIssuer) && !string.IsNullOrEmpty(keywordsLower) ? x.AcIssuer.ToLower().Contains(keywordsLower) : false)
                    || (!string.IsNullOrEmpty(x.AcReceiver) && !string.IsNullOrEmpty(keywordsLower) ? x.AcReceiver.ToLower().Contains(keywordsLower) : false)
                    ) : true
                )
                && (data.DocType != null ? x.AcDocType == data.DocType : priceChangeDocTypes.Contains(x.AcDocType));

            // Get applies the filter and includes THeLinkMoveMove; its page and element counts are
            // discarded, and the result is narrowed further by the request filters, a search on
            // AcKey, AcReceiver and AcDocType, the date filter and sorting.
            var invoices = Get(out int tmpTotalPages, out int tmpTotalElements, filterSearch, null, null, x => x.THeLinkMoveMove).Filter(data).Filter(new List<string>() { "AcKey", "AcReceiver", "AcDocType" }, searchValue).DateFilter(data).Sort(data);

            // TotalItems counts every match before paging, while Items holds only the page
            // requested in data.
            return new PagedResult<THeMove>()
            {
                TotalItems = invoices.Count(),
                Items = invoices.Paginate(data),
            };
        }

        // Create price change document
        public string CreatePriceChangeDoc(CreatePriceChangeRequest data, int userId)
        {
            // Holds the key of the newly created price-change document, read back from the output
            // parameter.
            string status = string.Empty;
            using (DbCommand cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pHE_CreatePriceChangeDoc_12E";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@p_dDateFrom", data.DateFrom));
                cmd.Parameters.Add(new SqlParameter("@p_dDateTo", data.DateTo));
                cmd.Parameters.Add(new SqlParameter("@p_cDocType", data.FromDocTypes));
                cmd.Parameters.Add(new SqlParameter("@p_nUserID", userId));
                cmd.Parameters.Add(new SqlParameter("@p_cPCDocType", data.PCDocType));
                // The Cancel flag is sent as "T" or "F".
                cmd.Parameters.Add(new SqlParameter("@p_cStorno", data.Cancel ? "T" : "F"));
                // The new document key returns through this output parameter of at most 13
                // characters.
                var newPcKeyParameter = new SqlParameter("@p_cNewPCKey", SqlDbType.VarChar, 13) { Direction = ParameterDirection.Output };
                cmd.Parameters.Add(newPcKeyParameter);
                cmd.Parameters["@p_cNewPCKey"].Value = "";

                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }

                cmd.ExecuteNonQuery();
                // A DBNull output turns into an empty string here; exceptions from this method are
                // not caught and reach the caller.
                status = cmd.Parameters["@p_cNewPCKey"].Value.ToString();
            }

            return status;
        }

        // Confirm price change
        public bool ConfirmPriceChange(GetByIdRequest data, int userId)
        {
            // Returns true only when every script and the procedure have run; any exception yields
            // false with no detail.
            try
            {
                DbConnection conn = Context.Database.GetDbConnection();

                // Four scripts are looked up by name via "ppa_temp_tables_create_text" and
                // executed in list order before the confirm procedure, all on the same connection
                // object.
                new List<string>
                {
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_T160IdSum")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_T160IdDet")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SetIdent160")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveDiffVATPriceChange")}
                }.ForEach(x =>
                {
                    // Environment.NewLine sequences and tabs are removed from each script before
                    // it is executed.
                    var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                    StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
                });

                // The command is created from the same connection the scripts used, so the
                // procedure runs after them on that connection.
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pHE_ChangePriceConf";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@p_cKey", data.Id));
                    cmd.Parameters.Add(new SqlParameter("@p_nUserID", userId));
                    // This option is always sent as F.
                    cmd.Parameters.Add(new SqlParameter("@p_TemporaryTable", "F"));

                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    cmd.ExecuteNonQuery();
                }

                // The connection is closed only on the success path; the catch block does not
                // close it.
                conn.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Inventory State
        public bool InventoryState(InventoryStateRequest data, int userId)
        {
            // Prepares eleven scripts, then runs the inventory search procedure with filter text
            // built from the request; true means all steps finished, not that stock was found.
            try
            {
                DbConnection conn = Context.Database.GetDbConnection();
                new List<string>
                {
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTable1410")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTable2410")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTable3410")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTable3410_C")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTableKljuc410")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTableSerialNo410")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTableSerialNo4102")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLTableSerialNo4103")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveMerchWarehouses")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemKey")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_InventoryIdent")}
                }.ForEach(x =>
               {
                   var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                   StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
               });

                // Single quotes are doubled because these values are pasted into filter text
                // rather than bound as parameters; for example "O'Hara" becomes "O''Hara". A null
                // Receiver stays null and concatenates as nothing.
                var receiverFilter = data.Receiver?.Replace("'", "''");
                // A null AcKey becomes an empty string before quote doubling.
                var acKeyFilter = (data.AcKey ?? string.Empty).Replace("'", "''");

                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pHE_InventorySearch";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Filter for the receiving side: compares acReceiver with the warehouse and
                    // keeps moves dated on or before data.Date, formatted yyyy-MM-dd. With
                    // IsPartialState it also limits idents to those on the items of the document
                    // given by AcKey.
                    cmd.Parameters.Add(new SqlParameter("@p_cFilterP", "and D.acEvidence <> 'T' AND G.acReceiver = '" + receiverFilter + "' AND(G.adDate <= '" + data.Date.ToString("yyyy-MM-dd") + "')" + (data.IsPartialState ? "and P.acIdent in (select acIdent from tHE_MoveItem where acKey = '" + acKeyFilter + "')" : string.Empty)));
                    // Same text as the receiving filter, except that the warehouse is compared
                    // with acIssuer.
                    cmd.Parameters.Add(new SqlParameter("@p_cFilterI", "and D.acEvidence <> 'T' AND G.acIssuer = '" + receiverFilter + "' AND(G.adDate <= '" + data.Date.ToString("yyyy-MM-dd") + "')" + (data.IsPartialState ? "and P.acIdent in (select acIdent from tHE_MoveItem where acKey = '" + acKeyFilter + "')" : string.Empty)));
                    // These options are either fixed values or the request booleans mapped to
                    // "T"/"F".
                    cmd.Parameters.Add(new SqlParameter("@p_cPriceOnly", "F"));
                    cmd.Parameters.Add(new SqlParameter("@p_cNoStock", data.AllowNoStock ? "T" : "F"));
                    cmd.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@p_cAllowPackagedGoods", data.AllowPackagedGoods ? "T" : "F"));
                    cmd.Parameters.Add(new SqlParameter("@nUserId", userId));
                    cmd.Parameters.Add(new SqlParameter("@p_cOpenState", "F"));
                    cmd.Parameters.Add(new SqlParameter("@p_cMoreWarehouses", "F"));
                    cmd.Parameters.Add(new SqlParameter("@p_cWarehouses", string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@p_cPAW", "T"));
                    cmd.Parameters.Add(new SqlParameter("@p_cPartialState", data.IsPartialState ? "T" : "F"));
                    // The date is sent as a yyyy-MM-dd string, the same format used inside the
                    // filter text.
                    cmd.Parameters.Add(new SqlParameter("@p_dDateFrom", data.Date.ToString("yyyy-MM-dd")));

                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    cmd.ExecuteNonQuery();
                }
                conn.Close();
                // Any result of the procedure is not read here; only completion is reported.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Confirm inventory
        public InventoryConfirmResponse ConfirmInventory(ConfirmInventoryRequest data, int userId)
        {
            // Created before the try block so the catch block can fill in Error on the same
            // object.
            var response = new InventoryConfirmResponse();
            try
            {
                DbConnection conn = Context.Database.GetDbConnection();
                // Five scripts are fetched and run in order on the connection before the confirm
                // procedure.
                new List<string>
                {
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLI_1000013_415_Poz")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLI_1000013_415_Pot1")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_SQLI_1000013_415_Pot2")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemInsItemNo")},
                    {StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemRenumTmp")}
                }.ForEach(x =>
                {
                    var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                    StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
                });

                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pHE_InventoryConfirm";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The error is passed as an ordinary input parameter holding an empty string,
                    // so no error text from the procedure is read back; the key parameters below
                    // are likewise empty inputs.
                    cmd.Parameters.Add(new SqlParameter("@p_cError", string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                    cmd.Parameters.Add(new SqlParameter("@p_cDocTypeV", data.DocTypeV));
                    cmd.Parameters.Add(new SqlParameter("@p_cDocTypeM", data.DocTypeM));
                    cmd.Parameters.Add(new SqlParameter("@p_cWarehouse", data.Receiver));
                    cmd.Parameters.Add(new SqlParameter("@p_nUserId", userId));
                    cmd.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    cmd.Parameters.Add(new SqlParameter("@p_cDept", data.Department));
                    cmd.Parameters.Add(new SqlParameter("@p_cKeyM", string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@p_cKeyV", string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@p_cKeyAboveAllowedShort", string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@p_cDocTypeAboveAllowedShort", string.Empty));

                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }

                    cmd.ExecuteNonQuery();
                }
                conn.Close();

                // Success is set only after the procedure and the close have both completed.
                response.Success = true;
                return response;
               
            }
            catch (Exception ex)
            {
                // On any exception only the message is returned; Success keeps its default value.
                response.Error = ex.Message;
                return response;
            }
        }

        /// <summary>
        /// Finds the first move with the key and sets its verify status to P and verified prices to
        /// T; an unknown key is silently ignored.
        /// </summary>
        public void Approve(string acKey)
        {
            THeMove move = DbEntitySet.FirstOrDefault(q => q.AcKey == acKey);
            if (move == null) return;

            move.AcVerifyStatus = "P";
            move.AcVerifiedPrices = "T";

            // Update marks the entity as modified in the context; no save happens in this method.
            DbEntitySet.Update(move);
        }

        /// <summary>
        /// Asks a scalar database function about the document with the given key and type,
        /// returning false only when it answers exactly "F".
        /// </summary>
        public bool CheckIfLastDoc(string acKey, string type)
        {
            using (DbCommand cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "select dbo.fHE_CheckIfLastDoc(@p_cKey, @p_cType)";
                cmd.Parameters.Add(new SqlParameter("@p_cKey", acKey));
                // A null or empty type is sent as DBNull so the function receives SQL NULL instead
                // of an empty string.
                cmd.Parameters.Add(new SqlParameter("@p_cType", !string.IsNullOrEmpty(type) ? type : (object)DBNull.Value ));
                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }
                // Any answer other than "F", including NULL (DBNull gives an empty string), counts
                // as true.
                if (cmd.ExecuteScalar().ToString() == "F")
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Returns the text produced by a scalar database function for the key, called with a fixed
        /// second argument of 0.
        /// </summary>
        public string CheckMoveItemStorno(string acKey)
        {
            using (DbCommand cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "select dbo.fHE_CheckMoveItemStorno(@p_cKey, 0)";
                cmd.Parameters.Add(new SqlParameter("@p_cKey", acKey));

                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }

                var result = cmd.ExecuteScalar();

                // A NULL result becomes DBNull, whose text is empty, so the method returns
                // string.Empty instead of null.
                if (string.IsNullOrEmpty(result.ToString())) return string.Empty;

                return result.ToString();
            }
        }
    } 
}
