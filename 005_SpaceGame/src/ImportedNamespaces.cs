// Namespaces that files of the game import and take nothing from.
namespace JobProfiler { }
namespace JobProfilerRemote { }
namespace BulletRecoil { }
namespace DotGameTracker { }
namespace LevelEditor { }
