// Stand-in for Tremble's entity attributes, import callbacks, map processors and the Worldspawn component.
using System;
using UnityEngine;

namespace TinyGoose.Tremble
{
    public enum BrushType { Solid, Trigger, Invisible }

    /// <summary>Map classname: the class name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PointEntityAttribute : Attribute { }

    /// <summary>Map classname: the class name; the instance comes from Resources "Prefabs/Map/" + class name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrefabEntityAttribute : Attribute { }

    /// <summary>Map classname: "func_" + (name ?? class name).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BrushEntityAttribute : Attribute
    {
        public BrushEntityAttribute(string name = null, string category = null, BrushType type = BrushType.Solid)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public BrushType Type { get; }
    }

    public interface IOnImportFromMapEntity
    {
        void OnImportFromMapEntity(MapBsp mapBsp, BspEntity entity);
    }

    /// <summary>Every non-abstract subclass gets one instance per import.</summary>
    public abstract class MapProcessorBase
    {
        public virtual void ProcessWorldSpawnProperties(MapBsp mapBsp, BspEntity entity, GameObject rootGameObject) { }
        public virtual void ProcessBrushEntity(MapBsp mapBsp, BspEntity entity, GameObject brush) { }
    }

    /// <summary>The map root's component; the program's own subclass takes its place when there is one.</summary>
    public class Worldspawn : MonoBehaviour { }
}
