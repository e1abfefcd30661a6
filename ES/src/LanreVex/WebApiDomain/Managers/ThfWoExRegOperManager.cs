/*
 * Records and confirms work done on work-order operations. Reads return unfinished operation rows
 * (acFinished "F") with their work-order item, resources and work loaded, or export rows. The
 * active-operation lookup builds an unsaved placeholder when no such row exists. Writes call
 * stored procedures on the DbContext's own connection. CreateWorkOperEvent commits an event and,
 * for "OP" or "OE", sets the operation time. ConfirmOperWork builds session temp tables, saves the
 * work and prepares export rows, then either transfers data or confirms work and marks those rows
 * exported. A caught failure returns at once with Success false and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using LanreVex.WebApiLibs.Domain.Managers;
using Microsoft.EntityFrameworkCore;
using System.Data;
using System.Data.SqlClient;

namespace LanreVex.WebApiDomain.Managers
{
	public class ThfWoExRegOperManager : GDPRManager<ThfWOExRegOper>, IThfWoExRegOperManager
	{
		private readonly IDocumentTypeManager _documentTypeManager;
		/// <summary>
		/// Used only by the non-MF branch of ConfirmOperWork to confirm the work on the item.
		/// </summary>
		private readonly IWorkOrderItemManager _workOrderItemManager;
		/// <summary>
		/// Used only by the MF branch of ConfirmOperWork to load the work order and create a
		/// receive.
		/// </summary>
		private readonly IWorkOrderManager _workOrderManager;

		public ThfWoExRegOperManager(PantheonDbContext context, IDocumentTypeManager documentTypeManager, IWorkOrderItemManager workOrderItemManager, IWorkOrderManager workOrderManager) : base(context)
		{
			_documentTypeManager = documentTypeManager;
			_workOrderItemManager = workOrderItemManager;
			_workOrderManager = workOrderManager;
		}

		/// <summary>
		/// Every filter is optional: an empty Key, ResursID or Worker, a No that is zero or does
		/// not parse, and an empty KeyList each turn their condition into true. Only unfinished
		/// rows are ever matched. Items holds the query itself, not a loaded list.
		/// </summary>
		PagedResult<ThfWOExRegOper> IThfWoExRegOperManager.GetWoExRegOperItems(WorkOrderListRequest data)
		{
			// TryParse leaves no at 0 on failure, so a No of null or "abc" means no number filter,
			// the same as "0".
			var no = 0;
			int.TryParse(data.No, out no);
			if (data.KeyList == null)
			{
				// The null KeyList is replaced on the request object itself, so the caller's
				// request is changed and the Count check in the filter cannot hit null.
				data.KeyList = new List<string>();
			}

			var items =  DbEntitySet
			.Include(x => (x.ThfWoExItem))
			.ThenInclude(x => x.ThfWoEx)

			.Include(x => x.ThfWoExItem)
			.ThenInclude(x => x.ThfWoExItemResources)

			.Include(x => x.ThfWoExItem)
			.ThenInclude(x => x.ThfWoExItemWork)

			.Where(x =>
				  (!string.IsNullOrEmpty(data.Key) ? x.acKey == data.Key : true) &&
				  (no != 0 ? x.anNo == no : true) &&
				  (!string.IsNullOrEmpty(data.ResursID) ? x.acResursID == data.ResursID : true) &&
				  (!string.IsNullOrEmpty(data.Worker) ? x.acWorker == data.Worker : true) &&			  
				  (data.KeyList.Count() != 0 ? data.KeyList.Contains(x.acKey) : true) &&
				  x.acFinished == "F"
			);

			// Only Items is set; no paging values or total count are filled in.
			return new PagedResult<ThfWOExRegOper>()
			{
				Items = items
			};
		}

		/// <summary>
		/// Unlike the list query, Key, No and ResursID are always applied, so a No that does not
		/// parse searches for anNo 0. Rows come newest first by anQId.
		/// </summary>
		PagedResult<ThfWOExRegOperExp> IThfWoExRegOperManager.GetWoExRegOperExpItems(WorkOrderListRequest data)
		{
			var no = 0;
			int.TryParse(data.No, out no);
			var items = Context.ThfWOExRegOperExp.Where(x => x.acKey == data.Key && x.anNo == no && x.acResursID == data.ResursID).OrderByDescending(x => x.anQId);

			return new PagedResult<ThfWOExRegOperExp>()
			{
				Items = items
			};
		}

		/// <summary>
		/// Picks the unfinished row for this key, number, worker and resource with the latest
		/// adEventTime.
		/// </summary>
		ThfWOExRegOper IThfWoExRegOperManager.GetWoExRegOperActiveItem(WorkOrderListRequest data)
		{
			var no = 0;
			int.TryParse(data.No, out no);
			var item = DbEntitySet
			.Include(x => x.ThfWoExItem)
			.ThenInclude(x => x.ThfWoEx)

			.Include(x => x.ThfWoExItem)
			.ThenInclude(x => x.ThfWoExItemResources)

			.Include(x => x.ThfWoExItem)
			.ThenInclude(x => x.ThfWoExItemWork)

			.Where(x => x.acKey == data.Key && x.anNo == no && x.acWorker == data.Worker && x.acResursID == data.ResursID  && x.acFinished == "F").OrderByDescending(x => x.adEventTime).FirstOrDefault();

			if(item == null)
			{
				// Without such a row, the work-order item with the same key and number is used to
				// build one. That object is returned to the caller but never added to the context
				// or saved.
				var woItem = Context.ThfWoExItem
				.Include(x => x.TheSetItemNavigation)
				.Include(x => x.ThfWoEx)
				.Include(x => x.ThfWoExItemResources)
				.Include(x => x.ThfWoExItemWork)
				.Where(x => x.AcKey == data.Key && x.AnNo == no).FirstOrDefault();

				// With no work order item either, null is returned.
				if (woItem != null)
				{
					// acUM falls back to the set item's unit when the item has none, which is why
					// TheSetItemNavigation is included above.
					item = new ThfWOExRegOper()
					{
						acKey = woItem.AcKey,
						acKeyView = woItem.AcKeyView,
						anNo = woItem.AnNo,
						acIdent = woItem.AcIdent,
						acDescr = woItem.AcDescr,
						acUM = string.IsNullOrEmpty(woItem.AcUM) ? woItem.TheSetItemNavigation.AcUm : woItem.AcUM,
						acResursID = data.ResursID,
						acWorker = data.Worker,
						acFinished = "F",
						ThfWoExItem = woItem
					};
				}
			}
			return item;
		}

		/// <summary>
		/// Ident in the response echoes EventTypeCaption whether or not the call succeeds. Null
		/// ParentWorker, UM, ResursID and Shift are sent as empty strings.
		/// </summary>
		public WorkOrderReceiveDataResponse CreateWorkOperEvent(PaWoExRegOper data, int userId)
		{
			var response = new WorkOrderReceiveDataResponse();
			response.Success = true;
			response.Ident = data.EventTypeCaption;

			using (var command = Context.Database.GetDbConnection().CreateCommand())
			{
				command.CommandText = "pHF_WorkRegCommitWork";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Clear();
				command.Parameters.Add(new SqlParameter("@p_cWorker", data.Worker));
				command.Parameters.Add(new SqlParameter("@p_cParentWorker", data.ParentWorker == null ? string.Empty : data.ParentWorker));
				command.Parameters.Add(new SqlParameter("@p_cEventType", data.EventType));
				command.Parameters.Add(new SqlParameter("@p_cWOKey", data.AcKey));
				command.Parameters.Add(new SqlParameter("@p_nWONo", data.AnNo));
				command.Parameters.Add(new SqlParameter("@p_cIdent", data.Ident));
				command.Parameters.Add(new SqlParameter("@p_cDescr", data.Descr));
				command.Parameters.Add(new SqlParameter("@p_cUM", data.UM == null ? string.Empty : data.UM));
				command.Parameters.Add(new SqlParameter("@p_cResursID", data.ResursID == null ? string.Empty : data.ResursID));
				command.Parameters.Add(new SqlParameter("@p_nPriority", data.Priority));
				command.Parameters.Add(new SqlParameter("@p_nCalendarQId", data.CalendarQId));
				command.Parameters.Add(new SqlParameter("@p_cShift", data.Shift == null ? string.Empty : data.Shift));
				command.Parameters.Add(new SqlParameter("@p_nUserID", userId));
				// The connection belongs to the DbContext. It is opened only when not already
				// open, and it is not closed here.
				if (command.Connection.State != ConnectionState.Open)
				{
					command.Connection.Open();
				}
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					response.Success = false;
					response.Error = e.Message;

					return response;
				}

				// Only "OP" and "OE" events run the second procedure, with check flag 1. The same
				// command object is reused, so its parameters are cleared first.
				if (data.EventType == "OP" || data.EventType == "OE")
				{
					command.CommandText = "pHF_WOExRegOperSetTime";
					command.CommandType = CommandType.StoredProcedure;
					command.Parameters.Clear();
					command.Parameters.Add(new SqlParameter("@cWorker", data.Worker));
					command.Parameters.Add(new SqlParameter("@cWOKey", data.AcKey));
					command.Parameters.Add(new SqlParameter("@nWONo", data.AnNo));
					command.Parameters.Add(new SqlParameter("@cResursID", data.ResursID));
					command.Parameters.Add(new SqlParameter("@bCheck", 1));
					// The timeout, maximum hours per shift and status are passed as the string
					// "0".
					command.Parameters.Add(new SqlParameter("@nTimeOut", "0"));
					command.Parameters.Add(new SqlParameter("@nMaxHourPerShift", "0"));
					command.Parameters.Add(new SqlParameter("@cStatus", "0"));
					if (command.Connection.State != ConnectionState.Open)
					{
						command.Connection.Open();
					}
					try
					{
						command.ExecuteNonQuery();
					}
					catch (Exception e)
					{
						response.Success = false;
						response.Error = e.Message;

						return response;
					}
				}
			}

			return response;
		}

		/// <summary>
		/// Order matters: the temp tables must exist on this connection before the save and prep
		/// procedures run, and prep must fill the export table before the transfer or confirmation
		/// step.
		/// </summary>
		public WorkOrderItemCreateResponse ConfirmOperWork(PaWoExRegOper data, int userId)
		{
			var response = new WorkOrderItemCreateResponse();
			response.Success = true;

			var conn = Context.Database.GetDbConnection();

			// Each create script is fetched through ppa_temp_tables_create_text for one table
			// name. The tables are session temp tables, so they exist only on this connection.
			var tempTbls = new List<string> { StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExRegOperExp", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExOper", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExMate", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExError", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExProd", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOExProdNeg", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOList", 0),
											  StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHF_WOProtocol", 0) };

			//create temp tables
			tempTbls.ForEach(x =>
			{
				// Newlines and tabs are stripped from each script before it runs. These calls have
				// no try/catch, so an error here propagates to the caller.
				var query = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
				StockProceduresHelper.ExecuteSqlQueryScript(conn, query);

				return;
			});

			//clear lHF_WOExRegOperExp
			var truncateScript = "TRUNCATE TABLE #lHF_WOExRegOperExp";
			// Emptying #lHF_WOExRegOperExp first means it holds only the rows the prep procedure
			// adds below.
			StockProceduresHelper.ExecuteSqlQueryScript(conn, truncateScript);

			using (var command = conn.CreateCommand())
			{
				command.CommandText = "pHF_WorkRegCmlpWrkSaveOper";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Clear();
				command.Parameters.Add(new SqlParameter("@cWorker", data.Worker));
				command.Parameters.Add(new SqlParameter("@cWOKey", data.AcKey));
				command.Parameters.Add(new SqlParameter("@nWONo", data.AnNo));
				command.Parameters.Add(new SqlParameter("@nGoodPcs", data.GoodPcs));
				command.Parameters.Add(new SqlParameter("@nScrapPcs", data.ScrapPcs));
				command.Parameters.Add(new SqlParameter("@nRepairQty", data.RepairQty));
				command.Parameters.Add(new SqlParameter("@nHoldUp", data.HoldUps));
				command.Parameters.Add(new SqlParameter("@cET", string.Empty));
				command.Parameters.Add(new SqlParameter("@cWorkTimeType", "0"));
				command.Parameters.Add(new SqlParameter("@nRatifyTime", "0"));
				command.Parameters.Add(new SqlParameter("@nRatifyPcs", "0"));
				command.Parameters.Add(new SqlParameter("@nTn", "0"));
				command.Parameters.Add(new SqlParameter("@nTpf", "0"));
				command.Parameters.Add(new SqlParameter("@vcNote", string.IsNullOrEmpty(data.Note) ? string.Empty : data.Note));
				// The date sent is today's local date, not data.Date.
				command.Parameters.Add(new SqlParameter("@dtDate", DateTime.Now.Date));
				command.Parameters.Add(new SqlParameter("@siUser", userId));
				if (command.Connection.State != ConnectionState.Open)
				{
					command.Connection.Open();
				}
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					response.Success = false;
					response.Error = e.Message;

					return response;
				}

				//select date for insert to lHF_WOExRegOperExp
				var filter = " AND W.acWorker =  '" + EscapeSql(data.Worker) + "'" +
							 "  AND W.acResursID = '" + EscapeSql((data.ResursID ?? string.Empty).Trim()) + "'" +
							 "  AND W.acIdent = '" + EscapeSql(data.Ident) + "'" +
							 "  AND W.acKey = '" + EscapeSql(data.AcKey) + "'" +
							 "  AND W.anNo = " + data.AnNo.ToString() + " AND W.acExported = 'F'";

				// Fills the temp table named in @cParTable with the rows chosen by the filter; the
				// three extra filters are left empty.
				command.CommandText = "pHF_WoExRegOperExpPrep";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Clear();
				command.Parameters.Add(new SqlParameter("@cParTable", "#lHF_WOExRegOperExp"));
				command.Parameters.Add(new SqlParameter("@cParFilter", filter));
				command.Parameters.Add(new SqlParameter("@cFilterHoldUp", string.Empty));
				command.Parameters.Add(new SqlParameter("@cFilterScrap", string.Empty));
				command.Parameters.Add(new SqlParameter("@cFilterDP", string.Empty));

				if (command.Connection.State != ConnectionState.Open)
				{
					command.Connection.Open();
				}
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					response.Success = false;
					response.Error = e.Message;

					return response;
				}

				// For "MF" the transfer procedure runs with no parameters and works from the
				// session temp tables. Any other ProdType, including null, takes the else branch.
				if (data.ProdType == "MF")
				{
					//prod type mf
					command.CommandText = "pHF_WorkTransferDataTransfer";
					command.CommandType = CommandType.StoredProcedure;
					command.Parameters.Clear();

					if (command.Connection.State != ConnectionState.Open)
					{
						command.Connection.Open();
					}
					try
					{
						command.ExecuteNonQuery();
					}
					catch (Exception e)
					{
						response.Success = false;
						response.Error = e.Message;

						return response;
					}

					// A receive is created only when ConfirmReceive is "1". The ident, unit,
					// department, cost driver and QId come from the work order found by AcKey,
					// while the quantities, date and finished flag come from the request.
					if (data.ConfirmReceive == "1")
					{
						var workOrder = _workOrderManager.GetWorkOrderByAcKey(data.AcKey);
						var addReceive = new PaWoEx()
						{
							AcKey = workOrder.AcKey,
							AnNo = workOrder.AnNo,
							Date = data.Date,
							Ident = workOrder.AcIdent,
							ProducedQty = data.GoodPcs,
							ScrapQty = data.ScrapPcs,
							RepairQty = data.RepairQty,
							WasteQty = data.WastePcs,
							QId = workOrder.AnQId,
							UM = workOrder.AcUM,
							Dept = workOrder.AcDept,
							CostDrv = workOrder.AcCostDrv,
							ReceiveFinished = data.Finished,
						};
						var addReceiveResponse = _workOrderManager.CreateReceive(addReceive, userId);

						// A failed receive copies its Success and Error into this response and
						// returns. Rows are not marked exported on the MF path either way.
						if (!addReceiveResponse.Success)
						{
							response.Success = addReceiveResponse.Success;
							response.Error = addReceiveResponse.Error;

							return response;
						}
					}
				}
				else
				{
					//prod type mk
					//add PaWoExItemWork
					var woWork = new PaWoExItemWork()
					{
						AcKey = data.AcKey,
						AnNo = data.AnNo,
						BeginTime = data.BeginTime,
						Date = data.Date,
						Ident = data.Ident,
						Qty = data.GoodPcs,
						WastePcs = data.WastePcs,
						Time = data.UsedTime,
						Worker = data.Worker,
						ResursID = (data.ResursID ?? string.Empty).Trim(),
						Finished = data.Finished,
						ConfirmReceive = data.ConfirmReceive
					};

					// The response is replaced by the item manager's result, so its Success and
					// Error become this method's.
					response = _workOrderItemManager.ConfimWorkSE(woWork, userId);

					if (response.Success)
					{
						//mark items as exported
						var updateScript = "UPDATE W" +
						" SET W.acExported = 'T'" +
						" FROM dbo.tHF_WOExRegOperExp AS W" +
						" WHERE 1 = 1 " + filter;

						try
						{
							StockProceduresHelper.ExecuteSqlQueryScript(conn, updateScript);
						}
						catch (Exception e)
						{
							response.Success = false;
							response.Error = e.Message;

							return response;
						}
					}
				}
			}

			return response;
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal. A null value
		/// stays null, and null concatenates into the filter as an empty string.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value?.Replace("'", "''");
		}
	}
}
