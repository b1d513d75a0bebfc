// Stand-in for the Ferr2D terrain plug-in: the path terrain component type.
public class Ferr2DT_PathTerrain : UnityEngine.MonoBehaviour { }
