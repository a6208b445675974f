/*
 * Passes menu items for registration together with an active-aware module controller. The
 * constructor takes the controller, and RendazoMenuItems is set afterwards.
 */
using Rendazo.ApplicationModel;
using System.Collections.Generic;
using Rendazo.UI.Controls;

namespace Rendazo.DalraNex.Services.Commands
{
   public class RegisterAnsichtMenuCommandParameter
   {
      public RegisterAnsichtMenuCommandParameter(ActiveAwareModuleApplicationController activeAwareController)
      {
         this.ActiveAwareController = activeAwareController;
      }

      public IEnumerable<RendazoMenuItem> RendazoMenuItems { get; set; }

      public ActiveAwareModuleApplicationController ActiveAwareController { get; set; }
   }
}
