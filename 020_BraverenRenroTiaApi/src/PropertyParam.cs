namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Position, size, rotation and crop of a picture-in-picture clip, in percent and degrees as
    /// its effect holds them.
    /// </summary>
    public class PropertyParam
    {
        public double PositionX;
        public double PositionY;
        public double PositionZ;
        public double SizeX;
        public double SizeY;
        public double Rotation;
        public double CorpLeft;
        public double CorpTop;
        public double CorpRight;
        public double CorpBottom;

        public PropertyParam()
        {
        }

        public PropertyParam(PropertyParam other)
        {
            PositionX = other.PositionX;
            PositionY = other.PositionY;
            PositionZ = other.PositionZ;
            SizeX = other.SizeX;
            SizeY = other.SizeY;
            Rotation = other.Rotation;
            CorpLeft = other.CorpLeft;
            CorpTop = other.CorpTop;
            CorpRight = other.CorpRight;
            CorpBottom = other.CorpBottom;
        }
    }
}
