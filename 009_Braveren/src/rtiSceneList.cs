using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for IScene
/// </summary>
public unsafe class rtiSceneList : SceneListWrapper
{
    /// <summary>
    /// Passes pObj to the base wrapper.
    /// </summary>
    public unsafe rtiSceneList(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiSceneList()
    {
    }
}
