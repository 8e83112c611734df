/*
 * The freeware notice exchange. The request sends only an API key and Key/Value pairs. The
 * response returns an anchor template and lists of anchor texts and link destinations, each with a
 * Count.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;

public sealed class MiscFreewareVersionNotifyRequestApiModel
{
  public string ApiKey { get; set; }
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class MiscFreewareVersionNotifyResponseApiModel
{
  public string AnchorTemplate { get; set; }
  public MiscAnchorTextApiModel[] AnchorTexts { get; set; }
  public MiscLinkDestinationApiModel[] LinkDestinations { get; set; }

  // additional queryable info
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class MiscAnchorTextApiModel
{
  public string Text { get; set; }
  public bool NoFollow { get; set; }
  public int Count { get; set; }
  public string Url { get; set; }
}

public sealed class MiscLinkDestinationApiModel
{
  public string Url { get; set; }
  public int Count { get; set; }
}
