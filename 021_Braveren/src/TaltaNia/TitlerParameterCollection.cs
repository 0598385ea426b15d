/*
 * Groups keyframe parameters under an IMGObjectID that starts at 0; the Parameters list is created
 * empty.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public class TitlerParameterCollection
    {
        public int IMGObjectID = 0;
        public List<TitlerKeyframeParamter> Parameters = new List<TitlerKeyframeParamter>();        
    }
}
