/*
 * Exposes one shared, get-only command for opening category management by category.
 */
using Rendazo.ApplicationModel.Commands;

namespace Rendazo.DalraNex.Services.Commands;

public static class CategoryManagementCommands
{
   public static CompositeCommandReplacement ActivateCategoryManagementByCategoryCommand { get; }=new();
}
