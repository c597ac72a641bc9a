// Namespaces that first-commit files import with `using` but take no type from.
namespace Procedural { }
namespace SpawnTemplates { }
namespace VoxelArrays { }
namespace Blocktopia { }
namespace AI { }
namespace SSAA { }
