// Stand-in for the Unity engine: a scene of named GameObjects with transforms, and the copy that Instantiate makes.
using System.Collections.Generic;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z);

    public record struct Quaternion(float x, float y, float z, float w);

    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Makes a new empty GameObject that copies only the name, plus (Clone), whereas Unity
            // clones the whole object with its components and children.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.parent = parent;
            return copy as T;
        }
    }

    public class Transform : Object
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> Scene = new List<GameObject>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { name = name };
            Scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => Scene.Find(gameObject => gameObject.activeSelf && gameObject.name == name);
    }

    public class MonoBehaviour : Object
    {
    }
}
