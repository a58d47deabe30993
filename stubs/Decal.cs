// Stand-in for the decal renderer that draws the ink dots onto the tower.
namespace DecalSystem
{
    public class Decal : UnityEngine.MonoBehaviour
    {
        // There is no mesh to draw here.
        public void BuildAndSetDirty() { }
    }
}
