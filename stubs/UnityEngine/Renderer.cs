// Stand-in for Unity's Material, LineRenderer, ParticleSystem and Animator: they keep the values the scripts set;
// nothing is drawn or animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class LineRenderer : Component
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        readonly List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                while (positions.Count > value) positions.RemoveAt(positions.Count - 1);
                while (positions.Count < value) positions.Add(Vector3.zero);
            }
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public int GetPositions(Vector3[] result)
        {
            int n = System.Math.Min(result.Length, positions.Count);
            positions.CopyTo(0, result, 0, n);
            return n;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// withChildren is ignored and nothing is emitted; the call only sets isPlaying, which
        /// nothing here sets back to false.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; }
    }

    public class Animator : Behaviour
    {
    }
}
