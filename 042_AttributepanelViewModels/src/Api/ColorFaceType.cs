namespace Api
{
    /// <summary>
    /// The faces of a 3D object; the value is the face's index in the render target.
    /// </summary>
    public enum ColorFaceType
    {
        FACE_ALL,
        FACE_FRONT,
        FACE_EXTRUDE,
        FACE_EXTRUDE_FRONT,
        FACE_EXTRUDE_SIDE,
        FACE_EXTRUDE_BACK,
    }
}
