// The tests reach the game's internal classes (IntersectionHelper and the like).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SolarStruggle.Tests")]
