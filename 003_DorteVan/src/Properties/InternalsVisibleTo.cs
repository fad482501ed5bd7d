// The tests (tests/Client.Tests) start the push engine through its internal entry point.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Client.Tests")]
