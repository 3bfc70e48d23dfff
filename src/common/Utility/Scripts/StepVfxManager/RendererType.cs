/*
 * Serializable renderer kinds: none, sprite, skeleton, or multi-skeleton.
 */
using System;

[Serializable]
public enum RendererType
{
    None,
    Sprite,
    Skeleton,
    MultiSkeleton
}
