// Stand-in for the engine's Light: holds its cookie texture (nothing is lit).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Texture cookie { get; set; }
    }
}
