/*
 * Process-wide registry that maps source (content) types to media player types and builds a player
 * for a given source object. Mappings are stored as (source type, player type) pairs in
 * registration order, and exact duplicate pairs are ignored. CreateMediaPlayerForSource walks each
 * mapping whose source type is assignable from the object's runtime type. It instantiates each
 * candidate through its parameterless constructor and returns the first player whose
 * CanHandleSource accepts the object, or null if none does.
 */
using System;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public sealed class MediaPlayerFactory : IMediaPlayerFactory
    {
        #region Singleton instance
        public static MediaPlayerFactory Instance
        {
            get { return s_Instance; }
        }
        /// <summary>
        /// Created eagerly when the type is initialized. The registration code publishes this
        /// instance through PublicInterface, and MediaPlayerModel looks it up there.
        /// </summary>
        private static readonly MediaPlayerFactory s_Instance = new MediaPlayerFactory();
        #endregion

        #region IMediaPlayerFactory implementation
        public IMediaPlayer CreateMediaPlayerForSource( object source )
        {
            // Find a media player type we can handle the source with and create it!
            foreach ( MappingInfo mapping in GetSourceMappings(source.GetType()) )
            {
                // Create an instance of this type
                IMediaPlayer mediaPlayer =  Activator.CreateInstance(mapping.PlayerType) as IMediaPlayer;
                // Types that do not implement IMediaPlayer give null and are skipped. A candidate
                // that rejects the source is dropped, and the next matching mapping is tried.
                if (mediaPlayer != null)
                {
                    if (mediaPlayer.CanHandleSource(source))
                    {
                        return mediaPlayer;
                    }
                }
            }

            return null;
        }

        public void RegisterMediaPlayerTypeForSourceType( Type sourceType, Type mediaPlayerType )
        {
            // Check if we already have this mapping
            MappingInfo mapping = GetMapping(sourceType, mediaPlayerType);
            // Registration is idempotent: registering the same source and player pair twice leaves
            // a single mapping.
            if ( mapping == null )
            {
                // Create a new mapping object & add it to our collection
                m_Mappings.Add( new MappingInfo(sourceType, mediaPlayerType) );
            }
        }

        public void UnregisterMediaPlayerTypeForSourceType( Type sourceType, Type mediaPlayerType )
        {
            // Check if we already have this mapping
            MappingInfo mapping = GetMapping(sourceType, mediaPlayerType);
            // Unregistering a pair that was never registered does nothing.
            if ( mapping != null )
            {
                // Remove from collection
                m_Mappings.Remove( mapping );
            }
        }

        #endregion

        #region IPublicInterface implementation
        public string Description
        {
            get { return "MediaPlayerFactory"; }
        }
        #endregion
        
        #region Private fields & methods

        public MediaPlayerFactory()
        {
        }

        private MappingInfo GetMapping( Type sourceType, Type mediaPlayerType )
        {
            // Check if we already have this mapping
            foreach ( MappingInfo mapping in m_Mappings )
            {
                // Exact type equality is used here, unlike in GetSourceMappings, so a mapping for
                // IList<string> and one for List<string> count as different pairs.
                if ( mapping.SourceType == sourceType && mapping.PlayerType == mediaPlayerType )
                {
                    return mapping;
                }
            }
            return null;
        }

        private IList<MappingInfo> GetSourceMappings( Type sourceType )
        {
            List<MappingInfo> mappings = new List<MappingInfo>();
            foreach ( MappingInfo mapping in m_Mappings )
            {
                // Assignability lets a mapping for an interface or base type match derived runtime
                // types. A mapping for IList<string> matches a List<string> source, because
                // typeof(IList<string>).IsAssignableFrom(typeof(List<string>)) is true. A mapping
                // for List<string> would not match a string[] source.
                if (mapping.SourceType.IsAssignableFrom(sourceType))
                {
                    mappings.Add(mapping);
                }
            }
            return mappings;
        }

        private IList<MappingInfo> GetPlayerMappings( Type mediaPlayerType )
        {
            List<MappingInfo> mappings = new List<MappingInfo>();
            foreach ( MappingInfo mapping in m_Mappings )
            {
                if (mapping.PlayerType == mediaPlayerType)
                {
                    mappings.Add(mapping);
                }
            }
            return mappings;
        }

        // Internal mapping info class
        private class MappingInfo
        {
            public Type SourceType;
            public Type PlayerType;

            public MappingInfo( Type sourceType, Type playerType )
            {
                SourceType = sourceType;
                PlayerType = playerType;
            }
        }

        // List of mappings between content type and media player type that can play it
        private List<MappingInfo> m_Mappings = new List<MappingInfo>();
       
        #endregion
    }
    
}
