namespace Prinozo.DataModels.Dto
{
    /// <summary>
    /// One page of a longer list, as the paged report routes return it.
    /// </summary>
    public class PagedResult<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int TotalCount { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
}
