// Stand-in for FMOD's core namespace (FMOD): result codes and the 3D attributes type.
namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM }

    /// <summary>Position and motion of a 3D event; the stand-in keeps none of it.</summary>
    public struct ATTRIBUTES_3D
    {
    }
}
