using System;
using System.ComponentModel;
using System.Reflection;

namespace Rendazo.DalraNex.Services.Base.Helper
{
    public static class EnumHelper
    {
        /// <summary>The display text of an enum member: its Description, else its name.</summary>
        public static string ConvertEnumToString(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field?.GetCustomAttribute<DescriptionAttribute>();
            return description != null ? description.Description : value.ToString();
        }
    }
}
