using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Static description of an analyzer, used to pick one before creating an instance.
    /// </summary>
    public interface IContentAnalyzerDescriptor
    {
        /// <summary>
        /// Identifier passed to IContentAnalysisService.GetAnalyzer to create this analyzer.
        /// </summary>
        ContentAnalyzerIdentifier Id { get; }
        string Name { get; }
        string Description { get; }
        ContentType Content { get; }
    }

    /// <summary>
    /// This interface allows to control analyzers when it is registered on the application
    /// </summary>
    public interface IContentAnalysisService : IPublicInterface
    {
        /// <summary>
        /// Returns a list of available analyzers
        /// </summary>
        IList<IContentAnalyzerDescriptor> Analyzers { get; }

        /// <summary>
        /// Create an instance of an IContentAnalyzer given its identifier
        /// </summary>
        /// <param name="id">Identifier this instance will use</param>
        /// <returns>Instance of an analyzer or null if analyzer was not found</returns>
        IContentAnalyzer GetAnalyzer(ContentAnalyzerIdentifier id);

        /// <summary>
        /// Returns a copy of the instance with the given id.
        /// </summary>
        /// <param name="instanceId">Instance of the existing analyzer</param>
        /// <returns>copy of an analyzer or null if analyzer was not found</returns>
        IContentAnalyzer GetAnalyzerInstance(uint instanceId);

        /// <summary>
        /// Flush all the cache pertaining to the specified thumbnail(dbObjectID) 
        /// </summary>
        /// <param name="dbObjectID">The dbObjectID of the database object to flush cache for</param>
        /// <returns>Returns true if successful, otherise returns false.</returns>
        bool FlushCache(Guid dbObjectID);
    }
}
