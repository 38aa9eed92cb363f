/*
 * Names the 64 lump slots of the BSP header. Each value is the slot's index into BspHeader.Lumps,
 * which GetLumpStream reads by casting the value to int.
 */
namespace Pak.Bsp {
    public enum BspLumps {
        Entities = 0,
        Planes = 1,
        TextureData = 2,
        Vertices = 3,
        Visibility = 4,
        Nodes = 5,
        TextureInformation = 6,
        Faces = 7,
        Lighting = 8,
        Occlusion = 9,
        Leaves = 10,
        /// <summary>
        /// Unused entries still take a slot, so later values keep their positions in the 64-entry
        /// table.
        /// </summary>
        Unused1 = 11,
        Edges = 12,
        SurfaceEdges = 13,
        Models = 14,
        WorldLights = 15,
        LeafFaces = 16,
        LeafBrushes = 17,
        Brushes = 18,
        BrushSides = 19,
        Areas = 20,
        AreaPortals = 21,
        Portals = 22,
        Clusters = 23,
        PortalVertices = 24,
        ClusterPortals = 25,
        DisplacementInformation = 26,
        OriginalFaces = 27,
        Unused2 = 28,
        PhysCollide = 29,
        VertexNormals = 30,
        VertexNormalIndices = 31,
        DisplacementLightmapAlphas = 32,
        DisplacementVertices = 33,
        DisplacementLightmapSamplePos = 34,
        Game = 35,
        LeafWaterData = 36,
        Primitives = 37,
        PrimitiveVerticex = 38,
        PrimitiveIndices = 39,
        /// <summary>
        /// Slot 40 holds the embedded archive that BspFile parses into a PakFile while loading.
        /// </summary>
        Pak = 40,
        ClipPortalVertices = 41,
        Cubemaps = 42,
        TextureDataStringData = 43,
        TextureDataStringTable = 44,
        Overlays = 45,
        LeafMinimumDistanceToWater = 46,
        FaceMacroTextureInformation = 47,
        DisplacementTriangles = 48,
        PhysCollideSurface = 49,
        Unused3 = 50,
        Unused4 = 51,
        Unused5 = 52,
        LightingHdr = 53,
        WorldLightsHdr = 54,
        LeafLightHdr1 = 55,
        LeafLightHdr2 = 56,
        Unused6 = 57,
        Unused7 = 58,
        Unused8 = 59,
        Unused9 = 60,
        Unused10 = 61,
        Unused11 = 62,
        /// <summary>
        /// 63 is the last index the header fills, since it reads exactly 64 entries.
        /// </summary>
        Unused12 = 63
    }
}
