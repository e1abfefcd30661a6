/*
 * Gives data access to THeOrderDispList rows through the entity set inherited from BaseManager,
 * adding one lookup by AcKey.
 */
using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;
using System.Linq;

namespace LanreVex.WebApiDomain.Managers
{
    public class THeOrderDispListManager : BaseManager<THeOrderDispList>, ITHeOrderDispListManager
    {
        public THeOrderDispListManager(PantheonDbContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Explicit interface implementation, so callers reach it only through
        /// ITHeOrderDispListManager; yields null when no row matches.
        /// </summary>
        THeOrderDispList ITHeOrderDispListManager.GetByAcKey(string acKey)
        {
            return DbEntitySet.FirstOrDefault(x => x.AcKey == acKey);
        }
    }
}
