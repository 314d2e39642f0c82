// Stand-in for Unity's Material and LineRenderer: they keep the values the scripts set; nothing is drawn.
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
    }
}
