// Namespaces that files of the game import and take nothing from.
namespace JobProfiler { }
namespace JobProfilerRemote { }
namespace BulletRecoil { }
namespace DotGameTracker { }
namespace LevelEditor { }
// Mission08 imports these namespaces; it uses none of their types.
namespace SolarStruggle.ai { }
namespace SolarStruggle.enums { }
namespace SolarStruggle.items { }
namespace SolarStruggle.objectives { }
namespace SolarStruggle.weapons { }
// Skirmish.cs imports this namespace; it uses none of its types.
namespace TexturesetHelper { }
