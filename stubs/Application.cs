// Stand-in for the Silverlight runtime's System.Windows.Application, used only by the test build
// (tests/OOB.Tests.csproj); the real program builds against Silverlight itself. It holds only what
// the model and stores use: a static Current, the running application. As the runtime sets it to
// the App it starts, Current is an instance of a class derived from Application, so
// ContactLocalStore works on isolated storage rather than its design-mode defaults. The empty
// namespaces below are the ones IContactStore.cs imports.
namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; } = new StartedApplication();

        class StartedApplication : Application
        {
        }
    }
}

namespace System.Windows.Controls
{
}

namespace System.Windows.Ink
{
}

namespace System.Windows.Media.Animation
{
}
