namespace Discovery.NmosQueryClient
{
    /// <summary>
    /// The paging order for when get nodes, flows etc are retrieved
    /// 
    /// Can be ordered by either when created, or when updated
    /// </summary>
    public enum PagingOrder
    {
        /// <summary>
        /// The values are fixed at 0 and 1, so renumbering would change any stored or sent order
        /// values.
        /// </summary>
        Creation = 0,
        Update = 1
    }
}
