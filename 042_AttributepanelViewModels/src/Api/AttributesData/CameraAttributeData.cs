namespace Api.AttributesData
{
    /// <summary>
    /// The camera panel's values, sent together: field of view, distance and viewing direction.
    /// </summary>
    public class CameraAttributeData
    {
        public float CameraLenValue { get; set; }

        public float DistanceValue { get; set; }

        public float XDirection { get; set; }

        public float YDirection { get; set; }

        public float ZDirection { get; set; }
    }
}
