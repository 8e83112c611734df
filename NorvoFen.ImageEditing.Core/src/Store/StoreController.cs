/*
 * Holds operation records for one image and turns them into images or XML. The stored list keeps
 * every record in insertion order, including repeats. Every read, replay and serialization first
 * collapses it to the last record of each operation type and then sorts the result with
 * ImageOperationSorter. Replay feeds each record's output image into the next record. An extra
 * action can be injected for a single replay, and a predicate can skip records. XML round-trips
 * the operation name, date ticks and each name/value pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.ImageEditing.Core.ImageOperations;

namespace NorvoFen.ImageEditing.Core.Store
{
  [DebuggerDisplay("Count = {_informations.Count}")]
  public sealed class StoreController
  {
    /// <summary>
    /// Never deduplicated here; storing a second rotate keeps both, and reads see only the later
    /// one.
    /// </summary>
    private readonly List<ImageOperationStoreInformation> _informations = new List<ImageOperationStoreInformation>();

    public ImageOperationStoreInformation StoreImageOperation(ImageOperationStoreInformation information)
    {
      this._informations.Add(information);
      return information;
    }

    public ImageOperationStoreInformation[] GetAllStoredImageOperations()
    {
      var temp = removeDuplicates(this._informations);
      return temp?.ToArray() ?? Array.Empty<ImageOperationStoreInformation>();
    }

    /// <summary>
    /// The list is cleared even for null or empty input, so passing null empties the controller.
    /// </summary>
    public StoreController SetAllStoredImageOperations(ImageOperationStoreInformation[] informations)
    {
      this._informations.Clear();

      if (informations is not null && informations.Length > 0)
        this._informations.AddRange(removeDuplicates(informations) ?? Array.Empty<ImageOperationStoreInformation>());

      return this;
    }
    

    private static ImageOperationStoreInformation[] removeDuplicates(IEnumerable<ImageOperationStoreInformation> informations)
    {
      // GroupBy keeps groups in first-seen order and Last takes the latest record of each type.
      // Rotate(90), Crop, Rotate(180) therefore yields Crop and Rotate(180) before sorting.
      // Records with a null operation all share one group.
      var temp = informations
        .GroupBy(x => x.GetOperationType())
        .Select(y => y.Last())
        .ToArray();

      return ImageOperationSorter.Sort(temp);
    }

    public delegate bool WantReplayDelegate(ImageOperationStoreInformation information);

    public Image ReplayStoredImageOperations(Image image, bool useEmbeddedColorManagement, AdditionalActionToPerform additionalAction = null, WantReplayDelegate wantReplay = null)
    {
      // Copied so the injected record never enters the stored list.
      var temp = new List<ImageOperationStoreInformation>(this._informations);
      // The artificial record groups under its operation's type, and being added last it replaces
      // any stored record of that type for this replay only.
      if (additionalAction is not null)
        temp.Add(new ArtificialImageOperationStoreInformation(additionalAction));

      temp = removeDuplicates(temp)?.ToList() ?? new List<ImageOperationStoreInformation>();

      var resultImage = image;
      // A false from wantReplay skips a record and keeps the current image. Records whose
      // CanBeRemovedOnDemandDuringReplay is false, such as the artificial one, always run.
      foreach (var information in temp)
        resultImage = wantReplay is null || !information.CanBeRemovedOnDemandDuringReplay || wantReplay(information) 
                        ? information.ReplayOperation(resultImage, useEmbeddedColorManagement, information) 
                        : resultImage;

      return resultImage;
    }

    private class ArtificialImageOperationStoreInformation : ImageOperationStoreInformation
    {
      private AdditionalActionToPerform _myAdditionalActionToPerform;

      public ArtificialImageOperationStoreInformation(AdditionalActionToPerform additionalAction)
      {
        this._myAdditionalActionToPerform = additionalAction;
      }

      /// <summary>
      /// The getter reads the action's operation, so a value assigned through the setter is stored
      /// but never returned.
      /// </summary>
      public override BaseImageOperation Operation
      {
        get => this._myAdditionalActionToPerform.Operation;
        set => base.Operation = value;
      }

      public override Image ReplayOperation(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
      {
        // Only the image reaches the delegate; color management and the record are ignored.
        return this._myAdditionalActionToPerform.Action.Invoke(image);
      }

      public override bool CanBeRemovedOnDemandDuringReplay => false;
    }

    public void Clear()
    {
      this._informations.Clear();
    }

    /// <summary>
    /// Writes root/infos/info elements with name and date-tick attributes and one named element per
    /// pair. A null array yields an empty infos element.
    /// </summary>
    public static string SerializeToXml(ImageOperationStoreInformation[] informations)
    {
      var culture = CultureInfo.InvariantCulture;
      var doc = new XmlDocument();
      var root = doc.CreateElement("root");
      doc.AppendChild(root);

      var infos = doc.CreateElement("infos");
      root.AppendChild(infos);

      if (informations is not null)
      {
        foreach (var information in removeDuplicates(informations) ?? Array.Empty<ImageOperationStoreInformation>())
        {
          var info = doc.CreateElement("info");
          infos.AppendChild(info);

          var att = doc.CreateAttribute("name");
          info.Attributes.Append(att);
          att.InnerText = information.Operation?.InternalName ?? string.Empty;

          att = doc.CreateAttribute("date");
          info.Attributes.Append(att);
          att.InnerText = information.Date.Ticks.ToString(culture);

          foreach (var keyValuePair in information.Infos)
          {
            var e = doc.CreateElement("element");
            info.AppendChild(e);

            att = doc.CreateAttribute("name");
            e.Attributes.Append(att);
            att.InnerText = keyValuePair.Item1;

            e.InnerText = keyValuePair.Item2;
          }
        }
      }
      return doc.OuterXml;
    }

    public static ImageOperationStoreInformation[] DeserializeFromXml(string xml, StoreController controller = null)
    {
      var result = new List<ImageOperationStoreInformation>();

      if (!string.IsNullOrEmpty(xml))
      {
        var doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(xml);

        var infoList = doc.SelectNodes("/root/infos/info");
        if (infoList is not null)
        {
          foreach (XmlNode infoNode in infoList)
          {
            var info = new ImageOperationStoreInformation();
            // A node without attributes aborts the whole load.
            if (infoNode.Attributes is null)
              throw new Exception();

            XmlHelper.ReadAttribute(out string temp, infoNode.Attributes["name"]);
            try
            {
              info.Operation = ImageOperationFactory.Create(temp ?? string.Empty, controller);
            }
            catch (ArgumentOutOfRangeException)
            {
              // Skip it instead of failing the entire store so existing operations still replay.
              Trace.TraceWarning($"Ignoring unknown image operation '{temp}' while deserializing store XML.");
              continue;
            }

            XmlHelper.ReadAttribute(out temp, infoNode.Attributes["date"]);
            // Without a date attribute the record keeps the creation time set by its constructor.
            if (!string.IsNullOrEmpty(temp))
              info.Date = new DateTime(ConvertHelper.ToInt64(temp));

            var elementList = infoNode.SelectNodes("element");
            if (elementList is not null)
            {
              foreach (XmlNode elementNode in elementList)
              {
                if (elementNode.Attributes is null)
                  throw new Exception();

                XmlHelper.ReadAttribute(out temp, elementNode.Attributes["name"]);
                info.Infos.Add(new Tuple<string, string>(temp, elementNode.InnerText));
              }
            }
            result.Add(info);
          }
        }
      }

      // Deserialized records are collapsed and sorted like stored ones, so the last entry of each
      // type in the XML wins.
      return removeDuplicates(result).ToArray();
    }

    public string GetAllStoredImageOperationsXml()
    {
      return SerializeToXml(removeDuplicates(this._informations));
    }

    public void SetAllStoredImageOperationsXml(string xml)
    {
      // Cleared before parsing, so malformed XML that makes LoadXml throw leaves this controller
      // empty.
      this._informations.Clear();
      this._informations.AddRange(DeserializeFromXml(xml, this));
    }

    public ImageOperationStoreInformation FindInformation(Type type)
    {
      // Searches the collapsed list, so it returns the latest record of that type, or null when
      // there is none.
      return removeDuplicates(this._informations)?.FirstOrDefault(x => x.GetOperationType() == type);
    }
  }
}
