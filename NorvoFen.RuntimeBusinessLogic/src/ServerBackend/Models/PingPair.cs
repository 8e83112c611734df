/*
 * One name and untyped value pair, used by the ping and notify models.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class PingPair
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
