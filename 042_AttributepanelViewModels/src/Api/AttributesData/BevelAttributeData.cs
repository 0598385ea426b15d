namespace Api.AttributesData
{
    /// <summary>
    /// The bevel panel's values, sent together when the bevel mode changes.
    /// </summary>
    public class BevelAttributeData
    {
        public int BevelBorderValue { get; set; }

        public int BevelDepthValue { get; set; }

        public int BevelExtrusionValue { get; set; }

        public int BevelModelSelectIndex { get; set; }

        public int BevelPrecisionValue { get; set; }

        public int BevelWeightValue { get; set; }
    }
}
