/*
 * Extends the EF Core DbContext with typed sets for many tables and a raw-SQL helper for excise
 * data. Because the class is partial, these members join the rest of the context in one type. Each
 * DbSet property is found by the DbContext when it is built, and callers use it to query or track
 * that entity. GetExcise builds a query over a SQL function instead of a mapped set, so its rows
 * come back through the same context and connection.
 */
using Microsoft.EntityFrameworkCore;
using LanreVex.WebApiDomain.Models.DocumentSystem;
using System;
using System.Linq;
using LanreVex.WebApiDomain.Models.WorkHours;
using LanreVex.WebApiDomain.ProcedureModels;

namespace LanreVex.WebApiDomain.Models
{
    public partial class PantheonDbContext: DbContext
    {
        /// <summary>
        /// The sets are virtual, so a derived class or proxy can override them. EF Core registers
        /// the entity type of each DbSet property found on the context.
        /// </summary>
        public virtual DbSet<THeSetSubjCis> THeSetSubjCis { get; set; }
        public virtual DbSet<THeSetSubjNace> THeSetSubjNace { get; set; }
        public virtual DbSet<TPaSetDocTypeWorkingPlace> TPaSetDocTypeWorkingPlace { get; set; }
        public virtual DbSet<THeLinkFiscTemplatePayMet> THeLinkFiscTemplatePayMet { get; set; }
        public virtual DbSet<THeLinkFiscTemplateTax> THeLinkFiscTemplateTax { get; set; }
        public virtual DbSet<THeLinkFiscTemplateUm> THeLinkFiscTemplateUm { get; set; }
        /// <summary>
        /// The property name is plural-free while the entity type is TMnDocuments. Callers must use
        /// TMnDocument. Unless the model configures it otherwise, EF Core uses the property name as
        /// the table name by default.
        /// </summary>
        public virtual DbSet<TMnDocuments>TMnDocument { get; set; }
        public virtual DbSet<TMnSetClassification>TMnSetClassification { get; set; }
        public virtual DbSet<TMnLinkDocumentsWf> TMnLinkDocumentsWf { get; set; }
        public virtual DbSet<VMnDocumentMetaData> VMnDocumentMetaData { get; set; }
        public virtual DbSet<TMnDocumentMetaData> TMnDocumentMetaData { get; set; }
        public virtual DbSet<TMnLinkMnemoMove> TMnLinkMnemoMove { get; set; }
        public virtual DbSet<THeLinkPayFgnTransMove> THeLinkPayFgnTransMove { get; set; }
        public virtual DbSet<THeSetSubjWarehouseUserSecurity> THeSetSubjWarehouseUserSecurity { get; set; }
        public virtual DbSet<VHeMoveItemMove> VHeMoveItemMove { get; set; }
        public virtual DbSet<VPaSetDocTypeSec> VPaSetDocTypeSec { get; set; }
        public virtual DbSet<THeSetFillSales> THeSetFillSales { get; set; }
        /// <summary>
        /// The property name (ThrSetCalendarEntryTypes) does not match the entity type name
        /// (TPASetCalendarEntryType). Queries reach this set through the property name.
        /// </summary>
        public virtual DbSet<TPASetCalendarEntryType> ThrSetCalendarEntryTypes { get; set; }
        public virtual DbSet<VHeSetSubjContacts> VHeSetSubjContacts { get; set; }
        public virtual DbSet<VHrTrvlReportPoz> VhrTrvlReportPositions { get; set; }
        public virtual DbSet<VHeCostDrvActive> VHeCostDrivers { get; set; }
        public virtual DbSet<VHeLookPostCode> VHeLookPostCode { get; set; }
        public virtual DbSet<VHeViewDocAdvance> VHeViewDocAdvance { get; set; }
        public virtual DbSet<THeSetParam2> THeSetParam2 { get; set; }
        public virtual DbSet<THeSetParam> THeSetParam { get; set; }
        public virtual DbSet<TPaUserTemplate> TPaUserTemplate { get; set; }
        public virtual DbSet<VPxPosxstorno> VPxPosxstorno { get; set; }
        public virtual DbSet<TPaReports> TPaReports { get; set; }
        public virtual DbSet<TPaUserSetting> TPaUserSetting { get; set; }
        public virtual DbSet<TPaReportDocType> TPaReportDocType { get; set; }
        public virtual DbSet<THeCostDrv> THeCostDrv { get; set; }
        public virtual DbSet<TPaSysParamPrimCurr> TPaSysParamPrimCurr { get; set; }
        public virtual DbSet<THeRefund> THeRefund { get; set; }
        public virtual DbSet<VHeMovePrnItem> VHeMovePrnItem { get; set; }
        public virtual DbSet<VHeBuyerCostCenterTypeLookup> VHeBuyerCostCenterTypeLookup { get; set; }
        public virtual DbSet<THeLinkOrderItemOrderItem> THeLinkOrderItemOrderItem { get; set; }
        public virtual DbSet<THeMoveEinvoice> THeMoveEinvoice { get; set; }
        public virtual DbSet<THeSetParamTax> THeSetParamTax { get; set; }
        public virtual DbSet<THeSetItemSnt> THeSetItemSnt { get; set; }
        public virtual DbSet<THeOrderItemSerialNo> THeOrderItemSerialNo { get; set; }
        public virtual DbSet<VHeSerialNoP> VHeSerialNoP { get; set; }
        public virtual DbSet<THeMoveItemSerialNo> THeMoveItemSerialNo { get; set; }
        public virtual DbSet<THeFiscalWorkPlaceCash> THeFiscalWorkPlaceCash { get; set; }
        public virtual DbSet<THeOrderDispList> THeOrderDispList { get; set; }
        public virtual DbSet<THfLinkWoexOrderItem> THfLinkWoexOrderItem { get; set; }
        public virtual DbSet<VHfPlanItemSi> VHfPlanItemSi { get; set; }
        public virtual DbSet<VMnLinkMnemoOrder> VMnLinkMnemoOrder { get; set; }
        public virtual DbSet<VPaSysReportSelect> VPaSysReportSelect { get; set; }
        /// <summary>
        /// The set is exposed as TpaLog2 over entity type TpaLog. Renaming the property can change
        /// the default table mapping unless the table is set explicitly.
        /// </summary>
        public virtual DbSet<TpaLog> TpaLog2 { get; set; }
        public virtual DbSet<THrSetEval> THrSetEval { get; set; }
        public virtual DbSet<ThrPrsnjobEvalPos> ThrPrsnjobEvalPos { get; set; }
        public virtual DbSet<ThrPrsnjobEval> ThrPrsnjobEval { get; set; }
        public virtual DbSet<THeFinReport> THeFinReport { get; set; }
        public virtual DbSet<THeFiskSettingsRs> THeFiskSettingsRs { get; set; }
        public virtual DbSet<TMnMailbox> TMnMailbox { get; set; }
        public virtual DbSet<TPaLogins> TPaLogins { get; set; }
        public virtual DbSet<TPaGranules> TPaGranules { get; set; }
        public virtual DbSet<VHrSetCalendarAbsence> VHrSetCalendarAbsence { get; set; }
        public virtual DbSet<VHrTrvlAutho> VHrTrvlAutho { get; set; }
        public virtual DbSet<TPxSetParam> TPxSetParam { get; set; }
        public virtual DbSet<VDeLinkCashRegCashReg> VDeLinkCashRegCashReg { get; set; }
        public virtual DbSet<THeMoveInstPay> THeMoveInstPay { get; set; }



        /// <summary>
        /// Query&lt;Excise&gt;() needs Excise to be a keyless query type in the model, and its rows
        /// are not change-tracked by key. FromSql takes the interpolated string, so ident, date and
        /// key are sent as SQL parameters in that order. The result is an IQueryable, so nothing
        /// runs until it is enumerated. Further LINQ added by a caller is composed around the
        /// select over dbo.fHE_GetExciseAll.
        /// </summary>
        public IQueryable<Excise> GetExcise(string ident, DateTime date, string key) => Query<Excise>().FromSql($"select * from dbo.fHE_GetExciseAll({ident}, {date}, {key})");

    }
}
