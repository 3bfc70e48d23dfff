// Stand-in for spine-unity's component interfaces (Spine.Unity): what a skeleton component or a game script exposes.
namespace Spine.Unity
{
    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
    }

    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}
