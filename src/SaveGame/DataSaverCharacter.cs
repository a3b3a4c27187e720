/*
 * Saves and restores the player character's position and rotation in the CharacterData FlatBuffers
 * table.
 */
using UnityEngine;
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    public sealed class DataSaverCharacter : DataSaver
    {
        private Vec3 pos = new Vec3();
        private Quat rot = new Quat();

        public Offset<CharacterData> GetBuffer(FlatBufferBuilder fbb)
        {

            CharacterData.StartCharacterData(fbb);
            // Vec3 and Quat are FlatBuffers structs written inline, so they must be built between
            // Start and End of this table.
            CharacterData.AddPos(fbb, FBVec3(fbb, API.Character.transform.position));
            CharacterData.AddRot(fbb, FBQuat(fbb, API.Character.transform.rotation));
            
            return CharacterData.EndCharacterData(fbb);
        }

        public void Load(CharacterData data)
        {
            // Physics stays frozen and the character stays unparented while it is teleported, and
            // only then is physics released.
            API.Character.FreezePhysics(true);
            API.Character.transform.SetParent(null);

            data.GetPos(pos);
            data.GetRot(rot);
            
            API.Character.ShowMesh(false);
            API.Character.Teleport(FBVec3(pos), FBQuat(rot));
            API.Character.FreezePhysics(false);
        }
    }
}
