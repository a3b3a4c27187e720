// Stand-in for VacuumShaders Terrain To Mesh (namespace VacuumShaders.TerrainToMesh): VehicleWheel only imports the namespace.
namespace VacuumShaders.TerrainToMesh
{
    /// <summary>The product's converter; nothing in src calls it, the namespace just needs a type.</summary>
    public static class TerrainToMeshConverter
    {
    }
}
