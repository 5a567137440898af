/*
 * Applies ImageMagick's automatic gamma correction to one file through RunImageMagick.
 */
using GarviTor.General.Extensions;

namespace GarviTor.ImageMagick
{
    public static class AutoGamma
    {

        public static bool ApplyAutoGamma(string inputFile, string outputFile, System.Action<string> reporter, out string errorMessage)
        {
            var arguments = $@"{inputFile.SurroundWithQuotes()} -auto-gamma {outputFile.SurroundWithQuotes()}";
            // A false result from Run is passed straight back, with Run's own message.
            if (!RunImageMagick.Run(arguments, reporter, out errorMessage))
                return false;
            // On success errorMessage is always left empty.
            errorMessage = "";
            return true;
        }
    }
}
