// The billing stand-in answers paid only for the tests.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
