using Peldevio.ApplicationFramework.Common.Designer;
using Peldevio.ApplicationFramework.Common.Runtime;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using Peldevio.ApplicationFramework.Tools.Recipe;
using System.Collections.Generic;
using GlobalsFX = Peldevio.ApplicationFramework.Common.Runtime.GlobalsBase;

namespace Peldevio.ApplicationFramework.Tools.RunTimeTestAutomationFX
{
    /// <summary>
    /// This class implements the Recipe Test API Service
    /// </summary>
    public class RecipeTestAPIServiceFX : IRecipeTestAPIServiceFX
    {
        /// <summary>
        /// Returns the recipe values contained in a list based on the name of the recipe
        /// </summary>
        /// <param name="recipeName">Name of the recipe whose values will be retrieved</param>
        protected virtual IList<object> GetRecipeItemValues(string recipeName)
        {
            // An unknown name, or an object that is not a Recipe, gives an empty array rather than
            // an error.
            var values = new List<object>();
            var obj = GlobalsFX.GetObject(recipeName, null);
            var recipe = obj as Recipe.Recipe;
            if (recipe != null)
            {
                foreach (var item in recipe.RecipeItems)
                {
                    // Each value is sent as its string form, so callers compare text, not the
                    // original typed value.
                    values.Add(((RecipeItem)item).Value.ToString());
                }
            }
            return values.ToArray();
        }

        #region Explicit Interface Definitions
        // for more information see
        // http://stackoverflow.com/questions/1311353/what-is-the-purpose-of-explicit-interface-definitions
        IList<object> IRecipeTestAPIServiceFX.GetRecipeItemValues(string recipeName) { return GetRecipeItemValues(recipeName); }
        #endregion
    }
}
