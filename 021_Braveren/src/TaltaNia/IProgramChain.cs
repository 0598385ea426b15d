using System.Collections.Generic;

namespace Braveren.TaltaNia
{

    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface IProgramChain : IObjectSnapshot, IQueryInterface
    {

        /// <summary>
        /// List the Programs in this programchain -- there is usually one program, unless this is an edited project,
        /// in which case there is one program per scene
        /// </summary>
        List<IProgram> Programs
        {
            // One program per scene for edited projects; usually only one otherwise.
            get;
        }

        /// <summary>
        /// Describes where the playback begins, and how it behaves at the start. Behaviour depends on 
        /// 1) whether the menu is static/animated, and 2) whether it is an "advanced navigation" menu or not.
        /// </summary>
        MenuReference StartMenu
        {
            get;
        }

        /// <summary>
        /// Describes where a playback starting at this menu goes. Behaviour depends on
        /// 1) whether the menu is static/animated, and 2) whether it is an "advanced navigation" menu or not.
        /// </summary>
        MenuReference EndMenu
        {
            get;
        }
    }
}
