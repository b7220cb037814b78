/*
 * Optional paging bounds, limit and order; each non-null value becomes a "paging.*" query
 * parameter.
 */
using InternalTypes.Nmos;
using NmosTypes;

namespace Discovery.NmosQueryClient
{
    public class NmosPaging
    {
        public NmosTimestamp? Since { get; set; }
        public NmosTimestamp? Until { get; set; }
        public int? Limit { get; set; }
        public PagingOrder? Order { get; set; }
    }
}
