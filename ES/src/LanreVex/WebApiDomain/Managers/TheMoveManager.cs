  /*
   * Sets up a GDPRManager for THeMove records by passing the database context to the base class
   * and storing the given document type manager.
   */
  using LanreVex.WebApiDomain.Managers.Interfaces;
using LanreVex.WebApiDomain.Models;

namespace LanreVex.WebApiDomain.Managers
{
    public partial class TheMoveManager : GDPRManager<THeMove>, ITheMoveManager
    {
        private readonly IDocumentTypeManager _documentTypeManager;

        /// <summary>
        /// The base constructor receives the context before the field is assigned, since C# runs
        /// base initialisation first.
        /// </summary>
        public TheMoveManager(PantheonDbContext context, IDocumentTypeManager documentTypeManager)
            : base(context)
        {
            _documentTypeManager = documentTypeManager;
        }
    }
}
