/*
 * Static converters between Unity's Vector3/Quaternion and the FlatBuffers Vec3/Quat structs. The
 * builder overloads write a struct and return its offset, and the others read a struct back into a
 * Unity value.
 */
using UnityEngine;
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    public class DataSaver
    {
        public static Offset<Vec3> FBVec3(FlatBufferBuilder fbb, Vector3 vec)
        {
                return Vec3.CreateVec3(fbb, vec.x, vec.y, vec.z);
        }

        public static Offset<Quat> FBQuat(FlatBufferBuilder fbb, Quaternion quat)
        {
            return Quat.CreateQuat(fbb, quat.x, quat.y, quat.z, quat.w);
        }

        public static Vector3 FBVec3(Vec3 vec)
        {
            return new Vector3(vec.X, vec.Y, vec.Z);
        }

        public static Quaternion FBQuat(Quat quat)
        {
            return new Quaternion(quat.X, quat.Y, quat.Z, quat.W);
        }
    }
}
