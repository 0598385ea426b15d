namespace Braveren.TaltaNia
{
    //! @ingroup PublicInterfaces
    public interface IRouting : IObjectSnapshot, IQueryInterface
    {
        /// 返回所有可能的Intput Routing(src track或者src clip的）
        Routings GetAllowedRoutings(SourceCategories categories);
        /// <summary>
        /// GetAllowedRoutings lists every possible routing; this one returns the routing in use.
        /// </summary>
        Routings GetRoutings(SourceCategories categories);
    }
}
