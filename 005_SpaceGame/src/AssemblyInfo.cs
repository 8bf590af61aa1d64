using System.Runtime.CompilerServices;

// The tests reach the game's internal classes (InstancedMeshesRenderer and others).
[assembly: InternalsVisibleTo("SolarStruggle.Tests")]
