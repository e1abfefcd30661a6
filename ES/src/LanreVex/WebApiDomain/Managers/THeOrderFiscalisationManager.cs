/*
 * Gives data access to THeOrderFiscalisation rows through the entity set inherited from
 * BaseManager, adding a filter by document type.
 */
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using System.Linq;

namespace LanreVex.WebApiDomain.Managers
{
    public class THeOrderFiscalisationManager : BaseManager<THeOrderFiscalisation>, ITHeOrderFiscalisationManager
    {
        public THeOrderFiscalisationManager(PantheonDbContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns a deferred query: nothing runs until the caller enumerates it, so further
        /// filters compose into the same SQL.
        /// </summary>
        public IQueryable<THeOrderFiscalisation> GetByDocType(string docType)
        {
            return DbEntitySet.Where(x => x.AcDocType == docType);
        }
    }
}
