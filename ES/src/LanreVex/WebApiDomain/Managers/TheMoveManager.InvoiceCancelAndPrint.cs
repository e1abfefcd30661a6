/*
 * Cancels invoice documents, records fiscal prints, rebuilds an invoice's payment rows and lists
 * documents awaiting fiscal confirmation, as part of the move manager over THeMove entities.
 * Cancellation loads the invoice through Entity Framework, then switches to the context's raw
 * database connection. On it, it creates session temp tables, fills them with the lines to reverse
 * and their component rows, and runs one stored procedure to adjust quantities and a second,
 * inside a serializable transaction, to produce the cancelling document. Payment rows are deleted
 * through the context and re-added one at a time through a stored procedure. Every raw command
 * uses the context's own connection and opens it only if it is not already open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using PAW.Contracts.Enums.Localization;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApiDomain.Helpers;
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using LanreVex.WebApiDomain.ProcedureModels;

namespace LanreVex.WebApiDomain.Managers
{
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager
    {
        #region Public Methods
        /// <summary>
        /// Returns null when the invoice is not found, a response with the procedure's status,
        /// error and new document key on a normal run, or Status "F" with the exception message if
        /// any step throws.
        /// </summary>
        public InvoiceProcedureResponse CancelInvoice(InvoiceCancelData data, int userId, Code localization)
        {
            // Loads by CancelFromAcKey when it is given, otherwise by AcKey, together with the
            // items and their set items. The temp-table inserts and procedures below still use
            // data.AcKey. SingleOrDefault throws if the key matches more than one row.
            var oldInvoice =
                       DbEntitySet
                           .Include(i => i.THeMoveItem).ThenInclude(t => t.TheSetItemNavigation)
                           .SingleOrDefault(x => string.IsNullOrEmpty(data.CancelFromAcKey)
                                                ? x.AcKey == data.AcKey
                                                : x.AcKey == data.CancelFromAcKey);

            if (oldInvoice == null)
                return null;

            InvoiceProcedureResponse invoice = null;


            try
            {
                // The '#' temp tables exist only in this connection's session, so every step up to
                // pHE_MoveStorno must run on this same connection without closing it in between.
                var conn = Context.Database.GetDbConnection();

                // add tmp tables
                new List<string>
                {
                    StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text", "lHE_MoveItemStorno"),
                    StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text",
                        "lHE_MoveItemStornoSerialNo"),
                    StockProceduresHelper.GetScript(conn, "ppa_temp_tables_create_text",
                        "lHE_MoveItemStornoKosovnica")
                }.ForEach(x =>
                {
                    // Newlines and tabs are removed from each fetched create script before it is
                    // run as one statement.
                    var tmpSql = x.Replace(Environment.NewLine, string.Empty).Replace("\t", string.Empty);
                    StockProceduresHelper.ExecuteSqlQueryScript(conn, tmpSql);
                });


                // Insert lHE_MoveItemStorno
                if (data.PartialIdents != null && data.PartialIdents.Count > 0)
                {
                    // Only for the partial path: each item with a positive quantity gets a row. It
                    // is checked "T" only if its AnNo appears in PartialIdents, and only then are
                    // its quantity and price replaced by the partial values. For example, an item
                    // with AnQty 5 and a partial entry of quantity 2 is inserted with anQty 2 and
                    // anOrigQty 5.
                    foreach (var moveItem in oldInvoice.THeMoveItem)
                    {
                        var checkVal = "F";
                        var partialIdent = data.PartialIdents.FirstOrDefault(a => a.AnNo == moveItem.AnNo);
                        if (partialIdent != null)
                        {
                            checkVal = "T";
                        }
                        if (moveItem.AnQty > 0)
                        {
                            ExecuteParameterizedSqlQuery(conn, @"INSERT INTO #lHE_MoveItemStorno(abCheck, acKey, anNo, acIdent, acName, anQty, anPrice, anOrigQty,acSerialNo)
                                SELECT @abCheck as abCheck, @acKey, @anNo, @acIdent, @acName, @anQty, @anPrice, @anOrigQty, @acSerialNo",
                                new SqlParameter("@abCheck", checkVal),
                                new SqlParameter("@acKey", data.AcKey ?? string.Empty),
                                new SqlParameter("@anNo", moveItem.AnNo),
                                new SqlParameter("@acIdent", moveItem.AcIdent ?? string.Empty),
                                new SqlParameter("@acName", moveItem.AcName ?? string.Empty),
                                new SqlParameter("@anQty", partialIdent != null ? (object)partialIdent.Quantity : moveItem.AnQty),
                                new SqlParameter("@anPrice", partialIdent != null ? (object)partialIdent.Price : moveItem.AnPrice),
                                new SqlParameter("@anOrigQty", moveItem.AnQty),
                                new SqlParameter("@acSerialNo", (moveItem.TheSetItemNavigation != null ? moveItem.TheSetItemNavigation.AcSerialNo : string.Empty) ?? string.Empty));
                        }
                    }
                }
                else
                {
                    // Without partial idents, every item of the key with a positive quantity is
                    // inserted as checked with its full quantity. The inner join to tHE_SetItem on
                    // acIdent leaves out items whose ident has no set item, and gives one row per
                    // matching set item.
                    ExecuteParameterizedSqlQuery(conn, @"INSERT INTO #lHE_MoveItemStorno(abCheck, acKey, anNo, acIdent, acName, anQty, anPrice, anOrigQty,acSerialNo)
                    SELECT 'T' as abCheck, MI.acKey, MI.anNo, MI.acIdent, MI.acName, MI.anQty, MI.anPrice, MI.anQty ,SI.acserialno 
                    FROM tHE_MoveItem MI JOIN tHE_SetItem SI on MI.acIdent = SI.acIdent WHERE MI.acKey = @acKey and MI.anQty > 0",
                        new SqlParameter("@acKey", data.AcKey ?? string.Empty));
                }

                // Insert lHE_MoveItemStornoKosovnica
                ExecuteParameterizedSqlQuery(conn, @"INSERT INTO #lHE_MoveItemStornoKosovnica(abCheck, acKey, anNo, acIdent,anSubNo, anQty, acIdentChild, acName, acUM) 
                SELECT 'T' as abCheck, MI.acKey, MI.anNo, MI.acIdent, MK.anSubNo, MK.anQty, MK.acIdentChild, MK.acName, MK.acUM
                FROM dbo.tHE_MoveItem MI INNER JOIN dbo.tHE_MoveItemPrSt MK on MI.acKey = MK.ackey and MI.anNo = MK.anNo
                WHERE MI.acKey = @acKey and MI.anQty <> 0",
                    new SqlParameter("@acKey", data.AcKey ?? string.Empty));

                // Recomputes the temp rows' quantities from the cancellation data before the
                // cancelling procedure reads them; this call runs outside the transaction.
                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "pHE_UpdateStornoItemQty";
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.Add(new SqlParameter("@p_cKey", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@p_cUpdateFromStorno", "T"));
                    command.Parameters.Add(new SqlParameter("@p_cUpdateFromAdding", "F"));
                    command.Parameters.Add(new SqlParameter("@p_cShowAllPos", "F"));


                    if (command.Connection.State != ConnectionState.Open)
                        command.Connection.Open();
                    command.ExecuteNonQuery();
                }

                System.Data.Common.DbTransaction transaction = null;

                if (Context.Database.GetDbConnection().State == ConnectionState.Closed)
                    Context.Database.OpenConnection();

                // Only the pHE_MoveStorno call is bound to this transaction, so a commit or
                // rollback covers that procedure alone.
                transaction = Context.Database.GetDbConnection().BeginTransaction(IsolationLevel.Serializable);

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "pHE_MoveStorno";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Transaction = transaction;

                    command.Parameters.Add(new SqlParameter("@cKljuc", data.AcKey));
                    command.Parameters.Add(new SqlParameter("@cDocType", oldInvoice.AcDocType));
                    command.Parameters.Add(new SqlParameter("@iUserID", userId));
                    // The source key is passed as the destination only when partial idents exist
                    // and CreateNewDoc is exactly "F". In every other case an empty key is passed.
                    command.Parameters.Add(new SqlParameter("@cDestKljuc",
                        data.PartialIdents != null && !string.IsNullOrEmpty(data.CreateNewDoc) &&
                        data.CreateNewDoc == "F"
                            ? data.AcKey
                            : string.Empty));
                    // Both transfer flags default to "T" unless partial idents exist and a
                    // non-empty value was sent.
                    command.Parameters.Add(new SqlParameter("@cTransferVD1",
                        data.PartialIdents != null && !string.IsNullOrEmpty(data.TransferDoc1)
                            ? data.TransferDoc1
                            : "T"));
                    command.Parameters.Add(new SqlParameter("@cTransferVD2",
                        data.PartialIdents != null && !string.IsNullOrEmpty(data.TransferDoc2)
                            ? data.TransferDoc2
                            : "T"));
                    command.Parameters.Add(new SqlParameter("@cAuto", "F"));
                    // CancelCash is compared with true, so false and null both send "F".
                    command.Parameters.Add(new SqlParameter("@p_cStornoCash",
                        data.CancelCash == true
                            ? "T"
                            : "F"));
                    var parameter = new SqlParameter("@cStatusOut", SqlDbType.VarChar, 2)
                    {
                        Direction = ParameterDirection.Output
                    };
                    command.Parameters.Add(parameter);
                    parameter = new SqlParameter("@cErrorOut", SqlDbType.VarChar, 1024)
                    {
                        Direction = ParameterDirection.Output
                    };
                    command.Parameters.Add(parameter);
                    parameter = new SqlParameter("@cNovKljuc", SqlDbType.Char, 13)
                    {
                        Direction = ParameterDirection.Output
                    };
                    command.Parameters.Add(parameter);
                    command.Parameters["@cStatusOut"].Value = "";
                    command.Parameters["@cErrorOut"].Value = "";
                    command.Parameters["@cNovKljuc"].Value = "";


                    if (command.Connection.State != ConnectionState.Open)
                        command.Connection.Open();
                    command.ExecuteNonQuery();

                    // The response is built right after execution, so if a later step throws, the
                    // catch block keeps this status, error and key and overwrites only Status and
                    // Error.
                    invoice = new InvoiceProcedureResponse()
                    {
                        Status = command.Parameters["@cStatusOut"].Value.ToString(),
                        Error = command.Parameters["@cErrorOut"].Value.ToString(),
                        AcKey = command.Parameters["@cNovKljuc"].Value.ToString()
                    };


                    // Only status "T" commits. After the commit, order links are deleted for the
                    // new document's key, and only for partial cancellations that asked for it.
                    if (invoice.Status == "T")
                    {
                        transaction.Commit();
                        if (data.PartialIdents != null && data.DeleteConnections == "T")
                        {
                            ExecuteParameterizedSqlQuery(conn,
                                @"delete from tHE_LinkMoveItemOrderItem where acKey = @acKey",
                                new SqlParameter("@acKey", invoice.AcKey ?? string.Empty));
                        }


                        // For the ME localization, the new document's correction type is set to
                        // CorrType or to "CO" if none was sent. AnQid is excluded from the update
                        // so that column is not written.
                        if (localization == Code.ME && !string.IsNullOrEmpty(invoice.AcKey))
                        {
                            var tHeMove = DbEntitySet.FirstOrDefault(x => x.AcKey == invoice.AcKey);
                            tHeMove.AcCorrType = !string.IsNullOrEmpty(data.CorrType) ? data.CorrType : "CO";

                            // Qid ReadOnly
                            DbEntitySet.Update(tHeMove).Property(x => x.AnQid).IsModified = false;
                            Context.SaveChanges();
                        }
                    }
                    else
                    {
                        transaction.Rollback();
                    }
                }

                // The connection is closed only on this path; the catch returns without closing
                // it.
                conn.Close();

                return invoice;
            }
            catch (Exception ex)
            {
                if (invoice == null)
                    invoice = new InvoiceProcedureResponse();
                invoice.Status = "F";
                invoice.Error = ex.Message;
                return invoice;
            }
        }

        /// <summary>
        /// Returns false if no document has the key. Otherwise it adds a fiscal print entry stamped
        /// in UTC with the user to the loaded document's collection and returns true; nothing is
        /// saved here.
        /// </summary>
        public bool PrintInvoice(string acKey, int userId)
        {
            var oldInvoice =
                       DbEntitySet.Include(i => i.THeMoveFiscalPrints)
                           .SingleOrDefault(x => x.AcKey == acKey);
            if (oldInvoice == null)
            {
                return false;
            }

            oldInvoice.THeMoveFiscalPrints.Add(new THeMoveFiscalPrints
            {
                AdTime = DateTime.UtcNow,
                AnUserId = userId
            });
            return true;
        }

        /// <summary>
        /// Replaces all cash rows of a document with one procedure call per listed payment method.
        /// </summary>
        public void CreateInvoicePaymentPos(string acKey, string currency,
            List<PaInvoicePaymentMethodData> paymentMethods, string payMethodRefund)
        {
            // With no refund method given, the refund method comes from the first goods entry
            // ("G") of the payment method set. If that is also empty, "1" is used.
            if (string.IsNullOrWhiteSpace(payMethodRefund))
            {
                var setPaymentMethodForGoods = Context.VHeSetPayMet.FirstOrDefault(x => x.AcSetOf == "G");
                payMethodRefund = setPaymentMethodForGoods?.AcPayMethod;

                if (string.IsNullOrWhiteSpace(payMethodRefund))
                    payMethodRefund = "1";
            }

            // Existing rows are removed and saved before the empty-list check, so an empty or null
            // list clears the document's payments.
            var existingPaymentPos = Context.THeMoveCash.Where(x => x.AcKey == acKey);
            if (existingPaymentPos != null && existingPaymentPos.Count() > 0)
            {
                Context.THeMoveCash.RemoveRange(existingPaymentPos);
                Context.SaveChanges();
            }

            if (paymentMethods == null || !paymentMethods.Any())
                return;

            // The context owns this connection, which SaveChanges above leaves closed: it is
            // opened for the calls and closed when done, not disposed.
            var conn = Context.Database.GetDbConnection();
            try
            {
     
                foreach (var paymentMethod in paymentMethods)
                {
                    // Looks for the one entry with the same payment method and a currency. If that
                    // entry is this one, it is skipped, because its amount only serves as the
                    // currency amount of its partner. For example, with {method "2", 100, no
                    // currency} and {method "2", 50, "EUR"}, a single call is made with amount 100
                    // and currency amount 50. Two entries of one method that both have a currency
                    // make SingleOrDefault throw.
                    var paymentMethodData = paymentMethods.SingleOrDefault(x =>
                        x.AcPayMethod == paymentMethod.AcPayMethod && !string.IsNullOrEmpty(x.Currency));
                    if (paymentMethodData == null || paymentMethodData != paymentMethod)
                    {
                        using (var command = conn.CreateCommand())
                        {
                            var q = @"exec pPX_PaymentSet @acKey, @acPayMethod, @acPayMethodRefund, @anAmount, @anAmountCurrency";
                            command.CommandText = q;
                            command.CommandType = CommandType.Text;
                            command.Parameters.Add(new SqlParameter("@acKey", acKey ?? string.Empty));
                            command.Parameters.Add(new SqlParameter("@acPayMethod", paymentMethod.AcPayMethod ?? string.Empty));
                            command.Parameters.Add(new SqlParameter("@acPayMethodRefund", payMethodRefund));
                            command.Parameters.Add(new SqlParameter("@anAmount", paymentMethod.Amount));
                            // Without a matching currency entry, the plain amount is also sent as
                            // the currency amount.
                            command.Parameters.Add(new SqlParameter("@anAmountCurrency",
                                paymentMethodData == null
                                    ? paymentMethod.Amount
                                    : paymentMethodData.Amount));
                            if (command.Connection.State != ConnectionState.Open)
                                command.Connection.Open();
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            finally
            {
                conn.Close();
            }
        }

        IQueryable<THeMove> ITheMoveManager.GetUnconfirmedInvoicesForFiscalization()
        {
            // Explicit interface implementation that returns an unexecuted query for fiscal status
            // "1" or "3".
            return DbEntitySet.Where(x => x.AcFiscStatus == "1" || x.AcFiscStatus == "3");
        }

        #endregion

        /// <summary>
        /// Runs one non-query statement on the given connection and opens it only if needed. It
        /// never closes the connection, which keeps the session and its temp tables alive between
        /// calls.
        /// </summary>
        private static void ExecuteParameterizedSqlQuery(System.Data.Common.DbConnection conn, string sql,
            params SqlParameter[] parameters)
        {
            using (var command = conn.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.Parameters.AddRange(parameters);

                if (command.Connection.State != ConnectionState.Open)
                    command.Connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
