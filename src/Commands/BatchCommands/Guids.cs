/*
 * Groups string constants for command categories; Category.Image is a Guid in braced text form and
 * must be parsed into a Guid before it can be passed to CommandCollection.GetCommands.
 */
namespace Evberen.XO.Utility.Commands.BatchCommands
{
    public sealed class Guids
    {

        #region Constructor

        public Guids()
        {
        }

        #endregion

        #region Command Sets

        public sealed class Category
        {
            public const string Image = "{9B54BA84-B2C9-433d-94C6-1AAB390DF083}";

            #region Constructor

            public Category()
            {
            }

            #endregion
        }

        #endregion
    }
}
