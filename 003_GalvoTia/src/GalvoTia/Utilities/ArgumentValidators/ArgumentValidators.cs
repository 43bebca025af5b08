using GalvoTia.Utilities.Exceptions;
using GalvoTia.Utilities.Logger;

namespace GalvoTia.Utilities.ArgumentValidators
{
    public static class ArgumentValidatorNotNull
    {
        /// <summary>
        /// Logs under the caller's name and throws InvalidParametersException when value is null.
        /// </summary>
        public static void Validate(ClassName className, object value)
        {
            if (value == null)
            {
                Logger.Logger.LogError(className, "Argument is null");
                throw new InvalidParametersException("Argument is null");
            }
        }
    }

    public static class ArgumentValidatorNotEmptyString
    {
        /// <summary>
        /// Logs under the caller's name and throws InvalidParametersException when value is null or
        /// empty.
        /// </summary>
        public static void Validate(ClassName className, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Logger.Logger.LogError(className, "Argument is an empty string");
                throw new InvalidParametersException("Argument is an empty string");
            }
        }
    }
}
