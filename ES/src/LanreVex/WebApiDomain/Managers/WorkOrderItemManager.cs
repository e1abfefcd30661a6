/*
 * Reads the items and work records of a work order through Entity Framework and raw SQL, and
 * confirms material issue and work for one item position by running a chain of stored procedures
 * over session temp tables. The read methods query Context, replace item quantities with totals
 * over their resource rows, and pick subsets of items by the S, U and H type codes. Each confirm
 * method follows the same order on one shared connection: fetch and run temp table creation
 * scripts, run a preparation procedure, trim the temp rows to the chosen position and write the
 * user's values, run the posting procedures, then read the error temp table. A caught exception
 * stops the chain and returns Success false with its message; otherwise the first error row, if
 * there is one, decides the result. ConfimWork can also create a receipt through the work order
 * manager, and ConfimWorkSE runs its writes inside a serializable transaction.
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
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;

namespace LanreVex.WebApiDomain.Managers
{
    /// <summary>
    /// Data access goes through Context from the base class. The explicit interface methods below
    /// can be called only through an IWorkOrderItemManager reference, while the confirm methods are
    /// public members of the class.
    /// </summary>
    public class WorkOrderItemManager : GDPRManager<ThfWoExItem>, IWorkOrderItemManager
    {
        /// <summary>
        /// Used only by ConfimWork, to load the work order header and to create a receipt when
        /// receiving is confirmed.
        /// </summary>
        private readonly IWorkOrderManager _workOrderManager;

        /// <summary>
        /// Context is passed on to the base class; the work order manager is kept for ConfimWork.
        /// </summary>
        public WorkOrderItemManager(PantheonDbContext context, IWorkOrderManager workOrderManager) : base(context)
        {
            _workOrderManager = workOrderManager;
        }


        /// <summary>
        /// Returns the items of one work order ordered by position number. Daily plan items, set
        /// item, header and resources, with each resource's priority and set resource, are loaded
        /// with them. Operation items then get their quantities replaced by totals over their
        /// resources.
        /// </summary>
        PagedResult<ThfWoExItem> IWorkOrderItemManager.GetWorkOrderItems(WorkOrderListRequest data)
        {
            // The ItemType filter only checks whether the value is non-empty. Any value keeps
            // items whose type code is S, U or H. An empty or null value keeps every item whose
            // code is not S, so U and H items appear in both lists.
            var items = Context.ThfWoExItem
                .Include(x => x.VhfDailyPlanItems)
                .Include(x => x.TheSetItemNavigation)
                .Include(x => x.ThfWoEx)
                .Include(x => x.ThfWoExItemResources)
                .ThenInclude(x => x.ThfResourcePriority)
                .Include(x => x.ThfWoExItemResources)
                .ThenInclude(x => x.ThfSetResurs)
                .Where(x => x.AcKey == data.Key && (!string.IsNullOrEmpty(data.ItemType)
                                                       ? x.TheSetItemNavigation.TypeNavigation.AcType.Equals("S") ||
                                                         x.TheSetItemNavigation.TypeNavigation.AcType.Equals("U") ||
                                                         x.TheSetItemNavigation.TypeNavigation.AcType.Equals("H")
                                                       : !x.TheSetItemNavigation.TypeNavigation.AcType.Equals("S")))
                .OrderBy(x => x.AnNo);

            // Enumerating the query here runs it once; the query object itself, not a materialized
            // list, is what Items receives below.
            foreach (var item in items)
            {
                // Only items with a non-blank operation type get totals. For example, resources
                // with anPlanQty 2 and 3 and anQty 1 and 1 give AnPlanQty 5 and AnQty 2. Items
                // without an operation type keep their stored quantities.
                if (item.AcOperationType.Trim() != string.Empty && item.ThfWoExItemResources != null)
                {
                    var sumPlan = item.ThfWoExItemResources.Sum(x => x.anPlanQty);
                    var sumqty = item.ThfWoExItemResources.Sum(x => x.anQty);

                    item.AnPlanQty = sumPlan;
                    item.AnQty = sumqty;
                }
            }


            // Only Items is filled; no paging values are set on the result.
            return new PagedResult<ThfWoExItem>()
            {
                Items = items,
            };
        }

        /// <summary>
        /// Loads one item by work order key and position number, with its work rows and resources.
        /// It then applies the same resource totals as GetWorkOrderItems, under the same
        /// operation-type condition.
        /// </summary>
        ThfWoExItem IWorkOrderItemManager.GetWorkOrderItem(string acKey, int anNo)
        {
            var item = Context.ThfWoExItem
                .Include(x => x.TheSetItemNavigation)
                .Include(x => x.ThfWoEx)
                .Include(x => x.ThfWoExItemWork)
                .Include(x => x.ThfWoExItemResources)
                .ThenInclude(x => x.ThfResourcePriority)
                .Include(x => x.ThfWoExItemResources)
                .ThenInclude(x => x.ThfSetResurs)
                .Where(x => x.AcKey == acKey && x.AnNo == anNo)
                .SingleOrDefault();



            // No row for the key and number gives null, returned as it is.
            if (item != null && item.AcOperationType.Trim() != string.Empty && item.ThfWoExItemResources != null)
            {
                var sumPlan = item.ThfWoExItemResources.Sum(x => x.anPlanQty);
                var sumqty = item.ThfWoExItemResources.Sum(x => x.anQty);


                item.AnPlanQty = sumPlan;
                item.AnQty = sumqty;
            }

            return item;
        }

        /// <summary>
        /// Lists the material items of one operation. These are the items whose position lies
        /// strictly between the previous S, U or H item and the requested position, excluding S, U
        /// and H items themselves.
        /// </summary>
        PagedResult<ThfWoExItem> IWorkOrderItemManager.GetMaterialsForOperation(WorkOrderListRequest data)
        {

            var _operationNo = 0;

            // If data.No cannot be parsed, _operationNo stays 0, and both queries below then
            // accept only positions below 0.
            int.TryParse(data.No, out _operationNo);

            //get the previous operation item
            var operation = Context.ThfWoExItem.Include(x => x.TheSetItemNavigation)
                .Where(x => x.AcKey == data.Key && x.AnNo < _operationNo).OrderByDescending(x => x.AnNo).FirstOrDefault(x => x.TheSetItemNavigation.TypeNavigation.AcType.Equals("S") || x.TheSetItemNavigation.TypeNavigation.AcType.Equals("U") || x.TheSetItemNavigation.TypeNavigation.AcType.Equals("H"));

            // With no earlier operation item, the range starts after 0. Example: operations at 10
            // and 40 with No = 40 give positions 11 to 39. With No = 10 and no earlier operation,
            // the range is 1 to 9.
            var _operationNoFrom = operation == null ? 0 : operation.AnNo;

            // Both bounds are exclusive, so neither operation item is returned. The result is a
            // query ordered by position that runs when Items is enumerated.
            var items = Context.ThfWoExItem.Include(x => x.TheSetItemNavigation).Include(x => x.ThfWoEx)
                .Where(x => x.AcKey == data.Key && x.AnNo > _operationNoFrom && x.AnNo < _operationNo && !(x.TheSetItemNavigation.TypeNavigation.AcType.Equals("S") || x.TheSetItemNavigation.TypeNavigation.AcType.Equals("U") || x.TheSetItemNavigation.TypeNavigation.AcType.Equals("H")))
                .OrderBy(x => x.AnNo);

            return new PagedResult<ThfWoExItem>()
            {
                Items = items
            };
        }

        /// <summary>
        /// Returns the work records of one item. Production type MF reads the item work table
        /// directly. Any other type reads movement work rows linked to the work order and shapes
        /// them as item work rows.
        /// </summary>
        PagedResult<ThfWoExItemWork> IWorkOrderItemManager.GetWorkOrderItemWork(WorkOrderListRequest data)
        {
            if (data.ProductionType == "MF")
            {
                // data.No goes through int.Parse, so it must hold an integer. A null or empty
                // ResursID matches rows whose trimmed resource ID is empty. Rows come with the
                // highest anQId first.
                var items = Context.ThfWoExItemWork.Where(x => x.acKey == data.Key && x.anNo == int.Parse(data.No) && x.acResursID.Trim() == (string.IsNullOrEmpty(data.ResursID) ? string.Empty : data.ResursID.Trim())).OrderByDescending(x => x.anQId);

                return new PagedResult<ThfWoExItemWork>()
                {
                    Items = items
                };
            }

            string sql = String.Empty;

            // Columns the movement work table does not supply are filled with fixed empty strings,
            // zeros or nulls so each row has the ThfWoExItemWork shape. anVariant comes from the
            // linked work order item with the same ident. Only links of type P pointing to this
            // work order key are followed, and the key is quoted through EscapeSqlString.
            sql = $@" SELECT W.acKey, W.anNo, W.acWorker, W.acIdent, '' acResursID, W.anQty, W.anPlanQty, null anRepairQty, 
 W.anTime, W.adDate, Wi.anVariant, 0.0 anScrapPcs, 0.0 anHoldUp, '' acHoldUpType, null adBeginTime, null adEndTime, 
 '' acET, '' acWorkTimeType, 0.0 anRatifyPcs, W.anSubNo, '' acNote, '' acParentWorker, 0.0 anTn, 0.0 anTpf, 0.0 anPrice, 
 L.acLnkKey, L.anLnkNo, W.anQId FROM tHE_MoveItemWork AS W 
 JOIN dbo.tHF_LinkMoveWOEx L ON L.acKey = w.acKey AND L.acType IN('P')  
 JOIN dbo.tHF_WOExItem AS WI ON WI.acKey = L.acLnkKey AND WI.acIdent = W.acIdent 
 WHERE L.acLnkKey = '{EscapeSqlString(data.Key)}' 
 ORDER BY L.acKey, L.anNo, W.acWorker";

            // The SQL text runs through SpCall with this context and is read as ThfWoExItemWork
            // rows.
            var items = SpCall.WithContext(Context)
                .WithSql(sql)
                .Execute<ThfWoExItemWork>().AsEnumerable();
            return new PagedResult<ThfWoExItemWork>()
            {
                Items = items
            };
        }

        /// <summary>
        /// Confirms a material issue for one position of a work order. Every script and command
        /// uses the same connection object, so the temp tables created first are still available to
        /// the later statements. Each step wrapped in try returns Success false with the exception
        /// message and skips the remaining steps.
        /// </summary>
        public WorkOrderItemCreateResponse ConfimIssueMat(PaWoExItem data, int userId)
        {
            var response = new WorkOrderItemCreateResponse();
            // Starts as success; a failing step or an error row later sets it to false.
            response.Success = true;

            // This is the context's own connection rather than a new one, so the scripts,
            // procedures and text commands below share one database session.
            var conn = Context.Database.GetDbConnection();

            string str = string.Empty;

            // Creation scripts for the temp tables are fetched from the database by table name.
            // The later statements in this method read and write #lhf_WOExMateTemp and
            // #lHF_WOExError, so these scripts run first.
            var listStrings = new List<string>()
            {
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExMateTemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExDeptTemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExProd"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExtSideProducts"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExMate"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOList"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExError")
            };

            listStrings.ForEach(x =>
            {
                // Line breaks and tabs are removed, so each script is passed as a single line of
                // text.
                var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
            });

            // Runs the material collection procedure for the work order key, with fixed
            // single-letter codes and both boolean flags set to false.
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHF_WOPrcssCollDataMtrls";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@p_cPGKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@p_cIssueFinished", string.Empty));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogIzdaja", "A"));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogIzdajaOdpadek", "B"));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogPrevzemIzdajaOdpadek", "G"));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogIzdajaOdgorek", "C"));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogIzdajaNeg", "M"));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogIzdajaOdpadekNeg", "N"));
                command.Parameters.Add(new SqlParameter("@cDNPoslDogIzdajaOdgorekNeg", "O"));
                command.Parameters.Add(new SqlParameter("@p_bProdVariantProduction", false));
                command.Parameters.Add(new SqlParameter("@p_bIsMatIssue", false));

                // Opening a connection that is already open throws, so it is opened only when it
                // is not open. It is then left open for the following steps.
                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }
            }

            // Deletes the temp rows of the other positions of this work order, then writes the
            // confirmed quantities into the chosen position. Numbers use en-US formatting so the
            // decimal separator is a point. A Qty of 2.5 is written as 2.5, not 2,5, which SQL
            // would read as two separate values.
            str = "DELETE FROM #lhf_WOExMateTemp WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo <> " + data.AnNo + " " +
                  "UPDATE #lhf_WOExMateTemp " +
                  " SET anVQty = " + data.Qty.ToString(CultureInfo.GetCultureInfo("en-US")) + ", " +
                  "     anVScrapQty = " + data.ScrapQty.ToString(CultureInfo.GetCultureInfo("en-US")) + ", " +
                  "     anVWasteQty = " + data.WasteQty.ToString(CultureInfo.GetCultureInfo("en-US")) + " " +
                  " WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo = " + data.AnNo;

            try
            {
                StockProceduresHelper.ExecuteSqlQueryScript(conn, str);
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.Error = ex.Message;
                return response;
            }

            // Posting preparation runs over the trimmed temp rows with the work order date. The
            // same command object is then reused to read the errors.
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHF_WOPostWriteMatePrep";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@cWOKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@bAllPos", false));
                command.Parameters.Add(new SqlParameter("@bMatStock", false));
                command.Parameters.Add(new SqlParameter("@bRcvNegProd", false));
                command.Parameters.Add(new SqlParameter("@dtWODate", data.Date));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                // Error rows left for this key decide the result of the confirm.
                command.CommandText = "select * from #lHF_WOExError WHERE acKey = '" + EscapeSqlString(data.AcKey) + "'";
                command.CommandType = CommandType.Text;

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                var errors = new List<string>();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            errors.Add(reader.GetString(reader.GetOrdinal("acError")));
                        }
                    }
                }
                // Only the first error text is returned; when there are no error rows the confirm
                // counts as successful.
                if (errors.Count > 0)
                {
                    response.Success = false;
                    response.Error = errors[0];
                }
                else
                    response.Success = true;
            }

            return response;
        }

        /// <summary>
        /// Confirms the issue for one position through the SE temp table. It then runs the posting,
        /// document link and quantity procedures in that order on one command, and finally reads
        /// the error table.
        /// </summary>
        public WorkOrderItemCreateResponse ConfimIssueMatSE(PaWoExItem data, int userId)
        {
            var response = new WorkOrderItemCreateResponse();
            response.Success = true;

            var conn = Context.Database.GetDbConnection();

            string str = string.Empty;

            // Tables for the SE item rows, the work order keys and the errors are created first,
            // the same way as in ConfimIssueMat.
            var listStrings = new List<string>()
            {
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExItemSETemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExKey"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExError")
            };

            listStrings.ForEach(x =>
            {
                var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
            });

            // The SE preparation procedure runs for the key before the trim below, which deletes
            // and updates rows in #lHF_WOExItemSETemp.
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHF_WOExItemSEPrep";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@cKey", data.AcKey));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }
            }

            // Keeps only the chosen position and sets its SE quantity, waste quantity and note. A
            // null Note ends up as an empty literal: EscapeSqlString returns null, and C#
            // concatenation treats null as an empty string.
            str = "DELETE FROM #lHF_WOExItemSETemp WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo <> " + data.AnNo + " " +
                  "UPDATE #lHF_WOExItemSETemp " +
                  " SET anQtySE = " + data.Qty.ToString(CultureInfo.GetCultureInfo("en-US")) + ", " +
                  "     anWasteQtySE = " + data.WasteQty.ToString(CultureInfo.GetCultureInfo("en-US")) + ", " +
                  "     acNote = '" + EscapeSqlString(data.Note) + "' " +
                  " WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo = " + data.AnNo;


            try
            {
                StockProceduresHelper.ExecuteSqlQueryScript(conn, str);
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.Error = ex.Message;
                return response;
            }

            // One command runs three procedures in turn. Parameters.Clear before each one stops
            // the previous procedure's parameters from being sent with the next.
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHF_WOPostWriteSEPrep";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Clear();
                command.Parameters.Add(new SqlParameter("@p_cKeyWO", data.AcKey));
                command.Parameters.Add(new SqlParameter("@p_cIssue", "1"));
                command.Parameters.Add(new SqlParameter("@p_cReceive", "0"));
                command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                // data.WoEx is dereferenced here and again for the plan and series quantities
                // below, so it must be set.
                command.Parameters.Add(new SqlParameter("@p_nWOQty", data.WoEx.ProducedQty));
                command.Parameters.Add(new SqlParameter("@p_nWOWasteQty", data.WasteQtySE));
                command.Parameters.Add(new SqlParameter("@p_nUserID", userId));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                // Runs only after posting succeeded, and takes just the work order key.
                command.CommandText = "pHF_WOLnkDocPrepSE";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Clear();
                command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                // Passes the work order's plan quantity and series quantity, with T for both
                // @cIsManual and @p_cUpdateStock, plus the user and date.
                command.CommandText = "pHF_WOExMakeQtyExit";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Clear();
                command.Parameters.Add(new SqlParameter("@cKljuc", data.AcKey));
                command.Parameters.Add(new SqlParameter("@nProizPozKolicina", data.WoEx.PlanQty));
                command.Parameters.Add(new SqlParameter("@nKolicSarza", data.WoEx.QtySeries));
                command.Parameters.Add(new SqlParameter("@cIsManual", "T"));
                command.Parameters.Add(new SqlParameter("@p_nUserId", userId));
                command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                command.Parameters.Add(new SqlParameter("@p_cUpdateStock", "T"));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                command.CommandText = "select * from #lHF_WOExError WHERE acKey = '" + EscapeSqlString(data.AcKey) + "'";
                command.CommandType = CommandType.Text;

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                var errors = new List<string>();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            errors.Add(reader.GetString(reader.GetOrdinal("acError")));
                        }
                    }
                }
                // As in ConfimIssueMat, the first error row for the key becomes the error, and no
                // rows means success.
                if (errors.Count > 0)
                {
                    response.Success = false;
                    response.Error = errors[0];
                }
                else
                    response.Success = true;
            }

            return response;
        }

        /// <summary>
        /// Confirms work done on one operation position. It collects operation data into temp
        /// tables, marks the resource row, inserts one work line and posts it. When asked, it also
        /// creates a receipt for the produced quantity before reading the error table.
        /// </summary>
        public WorkOrderItemCreateResponse ConfimWork(PaWoExItemWork data, int userId)
        {

            var response = new WorkOrderItemCreateResponse();
            response.Success = true;

            var conn = Context.Database.GetDbConnection();

            string str = string.Empty;

            var listStrings = new List<string>()
            {
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExOperTemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExOperWorkTemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExCoopTemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExCostsTemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExOper"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOList"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExError")
            };

            listStrings.ForEach(x =>
            {
                var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
            });

            using (DbCommand command = conn.CreateCommand())
            {
                // Collects operation data for the key, with both the coop flag and the department
                // resource flag set to 1.
                command.CommandText = "pHF_WOPrcssCollDatOprSubCntr";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                command.Parameters.Add(new SqlParameter("@p_abIsCoop", 1));
                command.Parameters.Add(new SqlParameter("@p_abIsDeptResource", 1));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }
            }

            // Trims the operation temp table to the chosen position. The issue-finished flag is
            // then set only on the row whose anResourceQId equals data.ResourceQId; other resource
            // rows of that position keep their value.
            str = "DELETE FROM #lhf_WOExOperTemp WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo <> " + data.AnNo + " " +
                  "UPDATE #lhf_WOExOperTemp " +
                  " SET acResourceIssueFinished = '" + EscapeSqlString(data.Finished) + "' " +
                  " WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo = " + data.AnNo + " AND anResourceQId = " + data.ResourceQId;

            try
            {
                StockProceduresHelper.ExecuteSqlQueryScript(conn, str);
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.Error = ex.Message;
                return response;
            }

            // Adds one work line with anId 1 for the position and resource. The work date is
            // written as yyyy-MM-dd, and begin and end as yyyy-MM-dd HH:mm:ss on a 24-hour clock.
            // Decimals use en-US formatting, and fields such as TimeHour and Variant are appended
            // without a format call. acRegNo, acWorkType and anRatifyTime are inserted as null.
            str = "INSERT INTO  #lHF_WOExOperWorkTemp " +
                  "(anId, acRegNo, acWorker, adWorkDate, adBegin, adEnd, anTime, anTimeHour, anTimeMin, anTimeSec, anGoodPcs, anScrapPcs, anHoldUp, acWorkType, acWorkTimeType, anTn, anTpf, anRatifyPcs, anRatifyTime,anPrice, acNote, anVariant, anNo, anRepairQty, anResourceQId) " +
                  "VALUES ( " + 1 + "," +
                          "null" + ", " +
                          "'" + EscapeSqlString(data.Worker) + "'" + "," +
                          "'" + data.Date.ToString("yyyy-MM-dd") + "'" + "," +
                          "'" + data.BeginTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" + "," +
                          "'" + data.EndTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" + "," +
                          data.Time.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          data.TimeHour + "," +
                          data.TimeMin + "," +
                          data.TimeSec + "," +

                          data.Qty.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          data.ScrapPcs.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          data.HoldUp.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          "null" + "," +
                          "'" + EscapeSqlString(data.WorkTimeType) + "'" + "," +
                          data.Tn.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          data.Tpf.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          data.RatifyPcs.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          "null" + "," +
                          data.Price.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          "'" + EscapeSqlString(data.Note) + "'" + "," +

                          data.Variant + "," +
                          data.AnNo + "," +
                          data.RepairQty.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
                          data.ResourceQId +

                  ")";

            try
            {
                StockProceduresHelper.ExecuteSqlQueryScript(conn, str);
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.Error = ex.Message;
                return response;
            }

            using (DbCommand command = conn.CreateCommand())
            {
                // Posts the prepared operation work for the key, with the work date and the user
                // id.
                command.CommandText = "pHF_WOPostWriteOperPrep";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@cKeyWO", data.AcKey));
                command.Parameters.Add(new SqlParameter("@bAllPos", false));
                command.Parameters.Add(new SqlParameter("@p_nUserID", userId));
                command.Parameters.Add(new SqlParameter("@dtWorkDate", data.Date));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                // A receipt is created only when ConfirmReceive is exactly "1". It runs after
                // posting and before the error read, and if it fails its own error is returned
                // without reading the error table.
                if (data.ConfirmReceive == "1")
                {
                    // Header fields come from the stored work order, while the quantities and the
                    // finished flag come from the confirmed work. RepairQty is cast to double to
                    // fit PaWoEx.
                    var workOrder = _workOrderManager.GetWorkOrderByAcKey(data.AcKey);

                    var workOrderReceive = new PaWoEx()
                    {
                        AcKey = workOrder.AcKey,
                        AnNo = workOrder.AnNo,
                        Date = data.Date,
                        Ident = workOrder.AcIdent,
                        ProducedQty = data.Qty,
                        ScrapQty = data.ScrapPcs,
                        RepairQty = (double)data.RepairQty,
                        WasteQty = data.WastePcs,
                        QId = workOrder.AnQId,
                        UM = workOrder.AcUM,
                        Dept = workOrder.AcDept,
                        CostDrv = workOrder.AcCostDrv,
                        ReceiveFinished = data.Finished
                    };

                    var result = _workOrderManager.CreateReceive(workOrderReceive, userId);

                    if (!result.Success)
                    {
                        response.Success = result.Success;
                        response.Error = result.Error;
                        return response;
                    }
                }



                command.CommandText = "select * from #lHF_WOExError WHERE acKey = '" + EscapeSqlString(data.AcKey) + "'";
                command.CommandType = CommandType.Text;

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                var errors = new List<string>();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            errors.Add(reader.GetString(reader.GetOrdinal("acError")));
                        }
                    }
                }
                // The first error text is returned; no error rows means success.
                if (errors.Count > 0)
                {
                    response.Success = false;
                    response.Error = errors[0];
                }
                else
                    response.Success = true;
            }

            return response;
        }

        /// <summary>
        /// Confirms SE work for one position. It prepares and trims the SE temp rows, then, inside
        /// a serializable transaction, inserts a work row into tHF_WOExItemWork and posts it. The
        /// transaction is committed only when no error rows are found.
        /// </summary>
        public WorkOrderItemCreateResponse ConfimWorkSE(PaWoExItemWork data, int userId)
        {
            var response = new WorkOrderItemCreateResponse();
            response.Success = true;

            var conn = Context.Database.GetDbConnection();

            string str = string.Empty;

            var listStrings = new List<string>()
            {
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExItemSETemp"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExKey"),
                StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExError")
            };

            listStrings.ForEach(x =>
            {
                var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                StockProceduresHelper.ExecuteSqlQueryScript(conn, query);
            });

            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "pHF_WOExItemSEPrep";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@cKey", data.AcKey));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }
            }

            // Keeps only the chosen position's row for this key and updates that row, following
            // the same pattern as ConfimIssueMatSE.
            str = "DELETE FROM #lHF_WOExItemSETemp WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo <> " + data.AnNo + " " +
                  "UPDATE #lHF_WOExItemSETemp " +
                  " SET anQtySE = " + data.Time.ToString(CultureInfo.GetCultureInfo("en-US")) + ", " +
                  "  acNote = '" + EscapeSqlString(data.Note) + "' " +
                  " WHERE acKey = '" + EscapeSqlString(data.AcKey) + "' AND anNo = " + data.AnNo;

            try
            {
                StockProceduresHelper.ExecuteSqlQueryScript(conn, str);
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.Error = ex.Message;
                return response;
            }


            // The transaction starts after the temp table steps. Only the insert, the posting
            // procedure and the error read below are inside it, so a rollback does not undo the
            // earlier temp table changes.
            DbTransaction transaction = null;
            transaction = conn.BeginTransaction(IsolationLevel.Serializable);

            using (DbCommand command = conn.CreateCommand())
            {


                // SqlClient requires every command on a connection with a pending local
                // transaction to have that transaction assigned; otherwise execution throws.
                command.Transaction = transaction;

                // Writes the work row directly with anPlanQty 0 and the quantity, time and work
                // date. Each string value is quoted through EscapeSqlString.
                str = "INSERT INTO tHF_WOExItemWork(acKey, anNo, acWorker, acResursID, acIdent, anQty, anPlanQty, anTime, adDate) " +
                       "VALUES ('" + EscapeSqlString(data.AcKey) + "'," + data.AnNo + ",'" + EscapeSqlString(data.Worker) + "','" + EscapeSqlString(data.ResursID) + "','" + EscapeSqlString(data.Ident) + "'," +
                                                data.Qty.ToString(CultureInfo.GetCultureInfo("en-US")) + ",0, " +
                                                data.Time.ToString(CultureInfo.GetCultureInfo("en-US")) + ",'" +
                                                data.Date.ToString("yyyy-MM-dd") +
                       "')";

                command.CommandText = str;
                command.CommandType = CommandType.Text;

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                command.CommandText = "pHF_WOPostWriteSEPrep";
                command.CommandType = CommandType.StoredProcedure;

                // The insert had no parameters, so Clear starts from an empty list. The receive
                // flag here comes from data.ConfirmReceive, unlike the fixed "0" used in
                // ConfimIssueMatSE.
                command.Parameters.Clear();
                command.Parameters.Add(new SqlParameter("@p_cKeyWO", data.AcKey));
                command.Parameters.Add(new SqlParameter("@p_cIssue", "1"));
                command.Parameters.Add(new SqlParameter("@p_cReceive", data.ConfirmReceive));
                command.Parameters.Add(new SqlParameter("@p_dDate", data.Date));
                command.Parameters.Add(new SqlParameter("@p_nWOQty", data.Qty));
                command.Parameters.Add(new SqlParameter("@p_nWOWasteQty", data.WastePcs));
                command.Parameters.Add(new SqlParameter("@p_nUserID", userId));

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    response.Success = false;
                    response.Error = ex.Message;
                    return response;
                }

                // The error read runs inside the transaction, so it sees rows written by the
                // posting procedure before the commit or rollback.
                command.CommandText = "select * from #lHF_WOExError WHERE acKey = '" + EscapeSqlString(data.AcKey) + "'";
                command.CommandType = CommandType.Text;

                if (command.Connection.State != System.Data.ConnectionState.Open)
                {
                    command.Connection.Open();
                }

                var errors = new List<string>();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            errors.Add(reader.GetString(reader.GetOrdinal("acError")));
                        }
                    }
                }
                // Any error row rolls back both the insert and the posting; only an empty error
                // result commits them.
                if (errors.Count > 0)
                {
                    response.Success = false;
                    response.Error = errors[0];
                    transaction.Rollback();
                }

                else
                {
                    response.Success = true;
                    transaction.Commit();
                }
                
            }

            return response;
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside one quoted SQL literal; for
        /// example, it's becomes it''s. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
