/*
 * Defines the Json.NET shape of a publishing message: the hosting and event at the top, plus an
 * optional payload that describes the project, its pages, asset lists, plugin metadata, workspace
 * and team. JsonProperty attributes map the C# names to the camelCase and snake_case JSON keys,
 * and only hosting and event are marked as required.
 */
using Newtonsoft.Json;

namespace Talvoria.Optimizely.CMS.Dto;

public class TalvoriaPublishingData
{
  [JsonProperty("id")]
  public string Id { get; set; }
  /// <summary>
  /// Required.Always makes deserialization throw a JsonSerializationException when "hosting" or
  /// "event" is missing or null.
  /// </summary>
  [JsonProperty("hosting", Required = Required.Always)]
  public string Hosting { get; set; }
  [JsonProperty("event", Required = Required.Always)]
  public string Event { get; set; }
  /// <summary>
  /// A missing or null payload leaves Payload null, so readers must check it before use.
  /// </summary>
  [JsonProperty("payload", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
  public Payload Payload { get; set; }
}

public class Payload
{
  [JsonProperty("projectId")]
  public string ProjectId { get; set; } // Talvoria project ID
  [JsonProperty("version")]
  public int Version { get; set; }
  [JsonProperty("projectTitle")]
  public string ProjectTitle { get; set; } // Talvoria project title
  [JsonProperty("dir")]
  public string Dir { get; set; }
  /// <summary>
  /// Left null when the "pages" key is absent, so callers must check it before looping.
  /// </summary>
  [JsonProperty("pages")]
  public Page[] Pages { get; set; } // Optimizely CMS page
  /// <summary>
  /// Typed as object arrays, so each element holds whatever Json.NET produces for an untyped value,
  /// such as a JObject for a JSON object.
  /// </summary>
  [JsonProperty("css")]
  public object[] Css { get; set; } // CSS file(s) from Talvoria
  [JsonProperty("js")]
  public object[] Js { get; set; } // Javascript file(s) from Talvoria
  [JsonProperty("other")]
  public object[] Other { get; set; }
  /// <summary>
  /// Like the payload itself, an absent or null "pluginsData" leaves this null.
  /// </summary>
  [JsonProperty("pluginsData", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
  public PluginsData PluginsData { get; set; } // Essentials data
  [JsonProperty("workspace")]
  public Workspace Workspace { get; set; }
  [JsonProperty("team")]
  public Team Team { get; set; }
  [JsonProperty("assets")]
  public string[] Assets { get; set; }
}

public class Page
{
  /// <summary>
  /// Created, Update, Updated and Compiled map to four separate keys and are read as plain numbers
  /// without conversion.
  /// </summary>
  [JsonProperty("created")]
  public long Created { get; set; }
  [JsonProperty("templateApplied")]
  public string TemplateApplied { get; set; } // Talvoria project page name
  [JsonProperty("createState")]
  public CreateState CreateState { get; set; } // Content status
  [JsonProperty("update")]
  public long Update { get; set; }
  [JsonProperty("path")]
  public string Path { get; set; } // Talvoria path for project page
  [JsonProperty("title")]
  public string Title { get; set; } // Talvoria project page title
  [JsonProperty("description")]
  public string Description { get; set; } // Talvoria project page description
  [JsonProperty("updated")]
  public long Updated { get; set; }
  /// <summary>
  /// Status and CompileStatus are read as raw numbers, and nothing here gives their values meaning.
  /// </summary>
  [JsonProperty("status")]
  public long Status { get; set; }
  [JsonProperty("custom")]
  public Custom Custom { get; set; }
  [JsonProperty("image")]
  public object Image { get; set; } // Talvoria header image for project page
  [JsonProperty("compileStatus")]
  public long CompileStatus { get; set; }
  /// <summary>
  /// Json.NET builds the Uri from the JSON string during deserialization.
  /// </summary>
  [JsonProperty("viewerUrl")]
  public Uri ViewerUrl { get; set; }
  [JsonProperty("compiled")]
  public long Compiled { get; set; }
  [JsonProperty("key")]
  public string Key { get; set; } // Talvoria project page ID
  [JsonProperty("desc")]
  public string Desc { get; set; }
  [JsonProperty("project")]
  public string Project { get; set; } // Talvoria project ID
  [JsonProperty("html")]
  public string Html { get; set; } // HTML content
  /// <summary>
  /// Mapped from "lang", separate from the Custom.Language value under "custom".
  /// </summary>
  [JsonProperty("lang")]
  public string Language { get; set; }
  [JsonProperty("downloadUrl")]
  public string DownloadUrl { get; set; }
}

public class CreateState
{
  [JsonProperty("state")]
  public string State { get; set; }
}

public class Custom
{
  // Source language
  [JsonProperty("language")]
  public string Language { get; set; }
}

// Essentials plugin
public class PluginsData
{
  // Page meta settings
  [JsonProperty("talvoria_essentials")]
  public TalvoriaEssentials TalvoriaEssentials { get; set; }
  /// <summary>
  /// Each tag group stays null when its key is missing from "pluginsData".
  /// </summary>
  [JsonProperty("meta_tags")]
  public MetaTags MetaTags { get; set; }
  [JsonProperty("social_tags")]
  public SocialTags SocialTags { get; set; }
  [JsonProperty("og_tags")]
  public OgTags OgTags { get; set; }
}

public class MetaTags
{
  [JsonProperty("customs")]
  public object[] Customs { get; set; }
  // Meta description
  [JsonProperty("description")]
  public string Description { get; set; }
}

public class OgTags
{
  [JsonProperty("optional")]
  public Optional Optional { get; set; }
  [JsonProperty("basic")]
  public Basic Basic { get; set; }
}

public class Basic
{
  /// <summary>
  /// The image and URL fields are deserialized into Uri objects, while the title and type stay
  /// strings.
  /// </summary>
  [JsonProperty("ogimage")]
  public Uri Ogimage { get; set; }
  [JsonProperty("ogtype")]
  public string Ogtype { get; set; }
  [JsonProperty("ogtitle")]
  public string Ogtitle { get; set; }
  [JsonProperty("ogurl")]
  public Uri Ogurl { get; set; }
}

public class Optional
{
  [JsonProperty("ogsitename")]
  public string Ogsitename { get; set; }
  [JsonProperty("ogdescription")]
  public string Ogdescription { get; set; }
}

public class SocialTags
{
  /// <summary>
  /// Both Facebook lists are untyped arrays and are kept as Json.NET parsed them.
  /// </summary>
  [JsonProperty("facebookadmins")]
  public object[] Facebookadmins { get; set; }
  [JsonProperty("facebookpages")]
  public object[] Facebookpages { get; set; }
  [JsonProperty("facebookappid")]
  public string Facebookappid { get; set; }
}

public class TalvoriaEssentials
{
  [JsonProperty("title")]
  public string Title { get; set; }
}


/// <summary>
/// Team and Workspace are read from separate keys, and Workspace.Team is a plain string rather than
/// a Team object.
/// </summary>
public class Team
{
  // Talvoria team name
  [JsonProperty("name")]
  public string Name { get; set; }
  // Talvoria account ID
  [JsonProperty("accountKey")]
  public string AccountKey { get; set; }
  // Talvoria team ID
  [JsonProperty("key")]
  public string Key { get; set; }
}

// Talvoria project workspace
public class Workspace
{
  // Talvoria team ID
  [JsonProperty("team")]
  public string Team { get; set; }
  // Talvoria workspace (project) name
  [JsonProperty("name")]
  public string Name { get; set; }
  // Talvoria workspace (project) ID
  [JsonProperty("key")]
  public string Key { get; set; }
}
