/*
 * Seals PersistentXmlFilePairStorage into a subclass adding only an empty constructor.
 */
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBase.Data;

public sealed class ProducerPersistentXmlFilePairStorage : PersistentXmlFilePairStorage
{
  public ProducerPersistentXmlFilePairStorage()
  {
  }
}
