// Stand-in for the maker's application library Rendazo.ApplicationModel (commands), which cannot be had: a
// composite command that runs its registered commands.
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.ApplicationModel.Commands
{
    public class CompositeCommandReplacement : CompositeCommand
    {
    }
}
