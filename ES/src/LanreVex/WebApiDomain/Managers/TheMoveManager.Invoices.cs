/*
 * Finds and maintains THeMove movement documents in the database for this part of TheMoveManager.
 * Latest-document lookups either ask a stored procedure for a key and then load that row with its
 * related entities through Entity Framework, or query the entity set directly by insert time.
 * Invoice creation, update and deletion each run a stored procedure on the context's own database
 * connection and copy the procedure's status, error text and key into an InvoiceProcedureResponse.
 * These methods open that shared connection when it is closed and do not close it afterwards.
 * UpdateInvoice may first fill data.WayOfSale from the receiver's subject settings.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using LanreVex.WebApi.Contracts;
using LanreVex.WebApiDomain.Models;
using LanreVex.WebApiDomain.ProcedureModels;

namespace LanreVex.WebApiDomain.Managers
{
    /// <summary>
    /// Класс для осуществления операций с THeMove в базе данных
    /// </summary>
    public partial class TheMoveManager : GDPRManager<THeMove>, Interfaces.ITheMoveManager
    {
        /// <summary>
        /// Получает последний документ указанного типа
        /// </summary>
        /// <param name="docType">Тип документа</param>
        THeMove Interfaces.ITheMoveManager.GetLastByDocType(string docType)
        {
            string acKey = null;

            #region вызов процедуры

            // The command is built on the connection that the EF context uses, so the procedure
            // runs against the same database as the later query; disposing the command does not
            // close that connection.
            using (var cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pHE_PosMoveGetLastMove";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDocType", docType));
                // The procedure returns the document key through this output parameter, sized as a
                // 13-character fixed-length char value.
                var outputKey = new System.Data.SqlClient.SqlParameter("@v_cKey", System.Data.SqlDbType.Char, 13) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputKey);

                cmd.Parameters["@v_cKey"].Value = "";

                // The connection is opened only when it is not already open, so a connection the
                // context has already opened is reused as it is.
                if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();

                cmd.ExecuteNonQuery();

                // The key is read only after ExecuteNonQuery, because output parameter values are
                // filled in by the call.
                acKey = cmd.Parameters["@v_cKey"].Value.ToString();
            }
            #endregion
            // An empty key means the procedure found no document, so no entity query is made.
            if (string.IsNullOrEmpty(acKey)) return null;
            // Loads the single row with the returned key, with cash, fiscalisation, refund, link
            // and lookup navigations eager-loaded, so callers get these related entities populated
            // in one round trip.
            var doc = DbEntitySet
                .Include(x => x.THeMoveCash)
                .Include(x => x.THeLinkMoveCashReg)
                .Include(x => x.LinkMnemoMove)
                    .ThenInclude(th => th.AnDocument)
                .Include(x => x.THeMoveFiscalisation)
                .Include(x => x.AcDocTypeNavigation)
                .Include(x => x.AnUserInsNavigation)
                .Include(x => x.AnClerkNavigation)
                .Include(x => x.AcFieldSaNavigation)
                .Include(x => x.AcIssuerNavigation)
                .Include(x => x.AcPrsn3Navigation)
                .Include(x => x.AcPayMethodNavigation)
                .Include(x => x.AcReceiverNavigation)
                .Include(x => x.THeRefund)
                .Include(x => x.THeLinkMoveMove)
                    .ThenInclude(th => th.AcKeyNavigation)
                .Include(x => x.THeLinkMoveMove)
                    .ThenInclude(th => th.AclnkkeyNavigation)
                .SingleOrDefault(x => x.AcKey == acKey);
            // A document counts as the last one only if its fiscal status is "1" or it has no
            // print time yet. A printed document with any other fiscal status is treated as having
            // no usable last document, so null is returned, as it is when no row has the key.
            if (doc == null || (doc.AcFiscStatus != "1" && doc.AdDateTimePrint.HasValue))
                return null;
            else
                return doc;
        }

        /// <summary>
        /// Returns the document of the given type with the latest AdTimeIns, or null when none
        /// exists; unlike GetLastByDocType it loads no related entities and applies no
        /// fiscal-status or print-time check.
        /// </summary>
        THeMove Interfaces.ITheMoveManager.GetLastInsertedByDocType(string docType)
        {
            // Order between rows with equal AdTimeIns is not fixed by this query, so which of them
            // comes first is left to the database.
            return DbEntitySet
                .Where(x => x.AcDocType == docType)
                .OrderByDescending(x => x.AdTimeIns)
                .FirstOrDefault();
        }

        /// <summary>
        /// Проверяет документ с таким номером уже существует
        /// </summary>
        /// <param name="fiscSalesBookDocNo">Номер документа книги реализации</param>
        public bool CheckFiscalSalesBookExists(string fiscSalesBookDocNo)
        {
            // A null or empty number is reported as not existing without querying the database.
            if (string.IsNullOrEmpty(fiscSalesBookDocNo))
                return false;

            // The match is on AcFiscSalesBookDocNo across all document types, not just invoices.
            return DbEntitySet.Any(x => x.AcFiscSalesBookDocNo == fiscSalesBookDocNo);
        }

        /// <summary>
        /// Creates a movement document through pRW_MoveCreAll and returns the new key together with
        /// the procedure's status and error text.
        /// </summary>
        public InvoiceProcedureResponse CreateInvoice(InvoiceCreateData data)
        {
            InvoiceProcedureResponse result = new InvoiceProcedureResponse();

            #region вызов процедуры
            using (var cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pRW_MoveCreAll";
                cmd.CommandType = CommandType.StoredProcedure;

                #region параметры
                // Optional text values are sent as empty strings when missing, while optional
                // dates are sent as DBNull, so the procedure sees "" for no text and NULL for no
                // date.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDocType", data.DocType));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cReceiver", (data.ReceiverId != null) ? data.ReceiverId : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cIssuer", (data.IssuerId != null) ? data.IssuerId : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDate", data.Date));
                // Order and OrderForm use IsNullOrEmpty, so both null and "" are sent as an empty
                // string.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@p_cDoc1", (string.IsNullOrEmpty(data.Order)) ? string.Empty : data.Order));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@p_dDateDoc1", (data.OrderDate != null) ? data.OrderDate : (object)DBNull.Value));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@p_cDoc2", (string.IsNullOrEmpty(data.OrderForm)) ? string.Empty : data.OrderForm));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@p_dDateDoc2", (data.OrderFormDate != null) ? data.OrderFormDate : (object)DBNull.Value));
                // Unlike UpdateInvoice, which sends DBNull for a blank Department, a null
                // Department is sent here as an empty string.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDept", (data.Department != null) ? data.Department : string.Empty));

                // The output parameters have fixed sizes: key 13 chars, status 2 and error 1024;
                // text longer than these from the procedure is cut to that size.
                var outputKey = new System.Data.SqlClient.SqlParameter("@cKey", System.Data.SqlDbType.Char, 13) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputKey);
                var outputStatus = new System.Data.SqlClient.SqlParameter("@cStatus", System.Data.SqlDbType.VarChar, 2) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputStatus);
                var outputError = new System.Data.SqlClient.SqlParameter("@cError", System.Data.SqlDbType.VarChar, 1024) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputError);

                // Each output parameter starts with an empty string before the call.
                cmd.Parameters["@cKey"].Value = "";
                cmd.Parameters["@cStatus"].Value = "";
                cmd.Parameters["@cError"].Value = "";
                #endregion

                if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();

                cmd.ExecuteNonQuery();

                // Status and error text are passed back to the caller unchanged; the procedure's
                // status codes are not checked here.
                result.AcKey = cmd.Parameters["@cKey"].Value.ToString();
                result.Status = cmd.Parameters["@cStatus"].Value.ToString();
                result.Error = cmd.Parameters["@cError"].Value.ToString();
                // @cDocType is an input parameter, so this returns the document type that was
                // passed in.
                result.DocType = cmd.Parameters["@cDocType"].Value.ToString();
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Deletes the document with the given key through pRW_MoveDelete and reports the
        /// procedure's status and error text.
        /// </summary>
        public InvoiceProcedureResponse RemoveInvoice(string acKey)
        {
            InvoiceProcedureResponse result = new InvoiceProcedureResponse();

            #region вызов процедуры
            using (var cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pRW_MoveDelete";
                cmd.CommandType = CommandType.StoredProcedure;

                #region параметры

                // The key is sent as given, with no null or empty check.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cKey", acKey));

                var outputStatus = new System.Data.SqlClient.SqlParameter("@cStatus", System.Data.SqlDbType.VarChar, 2) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputStatus);
                var outputError = new System.Data.SqlClient.SqlParameter("@cError", System.Data.SqlDbType.VarChar, 1024) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputError);

                cmd.Parameters["@cStatus"].Value = "";
                cmd.Parameters["@cError"].Value = "";
                #endregion

                if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();

                cmd.ExecuteNonQuery();
                result.Status = cmd.Parameters["@cStatus"].Value.ToString();
                result.Error = cmd.Parameters["@cError"].Value.ToString();
                // @cKey is input only here, so AcKey in the result is the key the caller passed
                // in.
                result.AcKey = cmd.Parameters["@cKey"].Value.ToString();
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Updates an existing document through pRW_MoveUpdate, sending clerkId as the editing
        /// clerk, and returns status, error text and the key that was sent.
        /// </summary>
        public InvoiceProcedureResponse UpdateInvoice(InvoiceUpdateData data, int clerkId)
        {
            // When no way of sale is given, it is taken from the receiver's THeSetSubj row, or set
            // to "" when there is none; this changes the caller's data object.
            if (string.IsNullOrEmpty(data.WayOfSale))
            {
                // SingleOrDefault expects at most one settings row per subject code.
                THeSetSubj doc = Context.THeSetSubj.SingleOrDefault(s => s.AcSubject == data.ReceiverId);
                data.WayOfSale = (doc != null) ? doc.AcWayOfSale : string.Empty;
            }

            InvoiceProcedureResponse result = new InvoiceProcedureResponse();

            #region вызов процедуры
            using (var cmd = Context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = "pRW_MoveUpdate";
                cmd.CommandType = CommandType.StoredProcedure;

                #region параметры
                // Here text fields are sent in mixed ways: some as empty strings when missing and
                // others as DBNull, depending on the parameter.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cKey", data.AcKey));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cReceiver", (data.ReceiverId != null) ? data.ReceiverId : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cPrsn3", (data.ThirdPartyId != null) ? data.ThirdPartyId : string.Empty));
                // clerkId is sent as given and is not read from the data object.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@nClerk", clerkId));
                // IsNullOrWhiteSpace is used, so a Department of "  " is sent as NULL, just like a
                // missing one.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDept", (string.IsNullOrWhiteSpace(data.Department)) ? (object)DBNull.Value : (object)data.Department));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDoc1", (data.Order == null) ? (object)DBNull.Value : (object)data.Order));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDoc2", (data.OrderForm == null) ? (object)DBNull.Value : (object)data.OrderForm));
                // After the lookup above, WayOfSale is null only when the subject row exists and
                // its AcWayOfSale is null; only then is "K" sent.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cWayOfSale", (data.WayOfSale != null) ? data.WayOfSale : "K"));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cPayMethod", (data.PaymentMethodId != null) ? data.PaymentMethodId : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDate", data.Date));
                // Due date and invoice date fall back to Date when not set, e.g. Date 10 Mar with
                // no DateDue sends 10 Mar as @dDateDue.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDateDue", (data.DateDue.HasValue) ? data.DateDue : data.Date));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDateInv", (data.InvoiceDate.HasValue) ? data.InvoiceDate : data.Date));
                // The tax date falls back twice: TaxDate, else InvoiceDate, else Date; with only
                // Date 10 Mar and InvoiceDate 12 Mar set, 12 Mar is sent.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDateVAT", (data.TaxDate.HasValue) ? data.TaxDate : (data.InvoiceDate.HasValue) ? data.InvoiceDate : data.Date));
                // ExpectedDeliveryDate and Days are sent as they are, without fallback.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDateBeforeVAT", data.ExpectedDeliveryDate));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@nDaysForPayment", data.Days));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@acNote", (data.Note == null) ? (object)DBNull.Value : (object)data.Note));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@acHeader", (data.TitleText == null) ? (object)DBNull.Value : (object)data.TitleText));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDateDoc1", (data.OrderDate!= null) ? data.OrderDate : (object)DBNull.Value));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dDateDoc2", (data.OrderFormDate != null) ? data.OrderFormDate : (object)DBNull.Value));
                // The fiscal sales book fields are sent as they are; CheckFiscalSalesBookExists
                // can be used to test a number beforehand.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cFiscSalesBookDocNo", data.FiscSalesBookDocNo));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cFiscSalesBookSerNo", data.FiscSalesBookSerNo));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cFiscSalesBookSetNo", data.FiscSalesBookSetNo));
                // data.Status is sent as the verify status and also decides @cVerifiedPrices
                // below.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cVerifyStatus", data.Status));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cIssuer", (data.IssuerId != null) ? data.IssuerId : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cAuthor", (data.Author == null) ? (object)DBNull.Value : (object)data.Author));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cSale", (data.Sale == null) ? (object)DBNull.Value : (object)data.Sale));

                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cRefNo1", (string.IsNullOrEmpty(data.RefCode)) ? (object)DBNull.Value : (object)data.RefCode));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cRefNo2", (string.IsNullOrEmpty(data.RefNumber)) ? (object)DBNull.Value : (object)data.RefNumber));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cStatement", (string.IsNullOrEmpty(data.Statement)) ? (object)DBNull.Value : (object)data.Statement));

                // Prices count as verified only when Status is exactly "P", which sends "T"; every
                // other value, including null, sends "F".
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cVerifiedPrices", (data.Status == "P") ? "T" : "F"));



                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cDelivery", (data.DeliveryType != null) ? data.DeliveryType : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cParityPost", (data.DeliveryPlace != null) ? data.DeliveryPlace : string.Empty));

                //Валюта
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@nFXRate", (data.FxRate != null) ? data.FxRate : (object)DBNull.Value));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cCurrency", (data.Currency == null) ? (object)DBNull.Value : (object)data.Currency));

                //Корректировочный тип
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cCorrType", (!string.IsNullOrEmpty(data.CorrType)) ? data.CorrType : string.Empty));

                //Дополнительные поля баеров
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cBuyerCostCenterId", (!string.IsNullOrEmpty(data.BuyerCostCenterId)) ? data.BuyerCostCenterId : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cBuyerId", (!string.IsNullOrEmpty(data.BuyerID)) ? data.BuyerID : string.Empty));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cBuyerIdDef", (data.BuyerIdDef != null) ? data.BuyerIdDef : (object)DBNull.Value));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cBuyerCostCenterIdDef", data.BuyerCostCenterIdDef != null ? data.BuyerCostCenterIdDef : (object)DBNull.Value));

                //Дополнительные поля
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dAdvancePaymentDate", data.AdvancePaymentDate != null ? data.AdvancePaymentDate : (object)DBNull.Value));
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cSpecPayment", (!string.IsNullOrEmpty(data.SpecPayment)) ? data.SpecPayment : string.Empty));

                //Текст
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@acHeaderField", "acFieldSA"));

                // Only status and error are outputs here; the key is an input parameter.
                var outputStatus = new System.Data.SqlClient.SqlParameter("@cStatus", System.Data.SqlDbType.VarChar, 2) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputStatus);
                var outputError = new System.Data.SqlClient.SqlParameter("@cError", System.Data.SqlDbType.VarChar, 1024) { Direction = System.Data.ParameterDirection.Output };
                cmd.Parameters.Add(outputError);

                cmd.Parameters["@cStatus"].Value = "";
                cmd.Parameters["@cError"].Value = "";
                #endregion

                if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();

                cmd.ExecuteNonQuery();

                // The outputs are read after the call, the same way as in CreateInvoice and
                // RemoveInvoice.
                result.Status = cmd.Parameters["@cStatus"].Value.ToString();
                result.Error = cmd.Parameters["@cError"].Value.ToString();
                // This is the key sent in from data.AcKey, read back from the input parameter.
                result.AcKey = cmd.Parameters["@cKey"].Value.ToString();
            }
            #endregion

            return result;
        }
    }
}
