// Stand-in for the licensed mag-media engine's interface, which cannot be had here: see InternalDll.

namespace SyveTix
{
    /// <summary>
    /// The engine calls that the callers reach through a cast to IMagNet. Each carries a licence key.
    /// </summary>
    public interface IMagNet
    {
        string ProduceMM(string key, string product, string inputXml, int specID, string outputDirectory, string logName, ProgressDelegate progress);

        string Extract(byte[] contents, string companyName, string key, string outputDirectory, string logName, ProgressDelegate progress);

        byte[] ReTotal(byte[] contents, string companyName, string key, string outputDirectory);
    }
}
