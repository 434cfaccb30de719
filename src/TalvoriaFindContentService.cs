/*
 * Finds the content that an earlier import made for a page: the child of the container whose
 * project id and page key match, in the given language.
 */
using System.Globalization;
using EPiServer;
using EPiServer.Core;

namespace Talvoria.Optimizely.CMS;

public interface ITalvoriaFindContentService
{
  IContent FindContent(int contentContainerId, string projectId, string pageKey, CultureInfo language);
}

public class TalvoriaFindContentService(IContentLoader contentLoader) : ITalvoriaFindContentService
{
  public IContent FindContent(int contentContainerId, string projectId, string pageKey, CultureInfo language) =>
    contentLoader.GetChildren<IContent>(new ContentReference(contentContainerId), language)
      .FirstOrDefault(c => c is ITalvoriaPageContent page && page.ProjectId == projectId && page.PageKey == pageKey);
}
