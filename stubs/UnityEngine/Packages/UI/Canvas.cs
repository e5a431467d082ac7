// Part of the stand-in for Unity (not Unity's code): the root of a UI; renders nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }
}
