// Serializable wrappers of Unity types; nothing of it is used by the game's code yet.
namespace Alvitec.Toolset.UnitySerializables
{
}
