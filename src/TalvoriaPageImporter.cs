/*
 * Imports the pages of a PUBLISH notification as CMS content under the hosting entry's container:
 * each page updates the content an earlier import made for it in its language, or else becomes new
 * content of the entry's content type. The entry's SaveAsDraft decides between draft and publish.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Data.Entity;
using EPiServer.DataAccess;
using Talvoria.Optimizely.CMS.Configuration;
using Talvoria.Optimizely.CMS.Dto;

namespace Talvoria.Optimizely.CMS;

public interface ITalvoriaPageImporter
{
  void CreateContentFromPayload(TalvoriaPublishingData data, HostingEntry hostingEntry);
}

public class TalvoriaPageImporter(IContentRepository contentRepository, ITalvoriaFindContentService findContentService,
  ITalvoriaLanguageMapper languageMapper, TalvoriaResourceDownloader resourceDownloader) : ITalvoriaPageImporter
{
  public void CreateContentFromPayload(TalvoriaPublishingData data, HostingEntry hostingEntry)
  {
    foreach (var page in data.Payload?.Pages ?? [])
    {
      var language = languageMapper.MapLanguage(page.Language);
      var existing = findContentService.FindContent(hostingEntry.ContentContainerId, data.Payload.ProjectId, page.Key, language);
      var content = existing != null
        ? (IContent)((IReadOnly)existing).CreateWritableClone()
        : contentRepository.GetDefault<IContent>(new ContentReference(hostingEntry.ContentContainerId), hostingEntry.ContentTypeId, language);
      var pageContent = (ITalvoriaPageContent)content;
      content.Name = page.Title;
      pageContent.Description = page.Description;
      pageContent.Version = data.Payload.Version;
      pageContent.ProjectId = data.Payload.ProjectId;
      pageContent.PageKey = page.Key;
      pageContent.ImportedHtml = string.IsNullOrEmpty(page.Html) ? resourceDownloader.DownloadText(page.DownloadUrl) : page.Html;
      contentRepository.Save(content, hostingEntry.SaveAsDraft ? SaveAction.Draft : SaveAction.Publish);
    }
  }
}
