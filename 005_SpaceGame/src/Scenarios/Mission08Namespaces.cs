// Mission08 imports these namespaces; it uses none of their types.
namespace SolarStruggle.ai { }
namespace SolarStruggle.enums { }
namespace SolarStruggle.items { }
namespace SolarStruggle.objectives { }
namespace SolarStruggle.weapons { }
