/*
 * A serializable class with no fields, so its instances hold no data.
 */
using System;

namespace Braveren.TaltaNia
{
    [Serializable()]
    public class MultiCamTrackParam 
    {
        public MultiCamTrackParam()
        {
        }
    }
}
