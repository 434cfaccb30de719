/*
 * Maps a delivered page's language to an enabled CMS language: the same culture, else the same
 * two-letter language, else the master language (the first enabled).
 */
using System.Globalization;
using EPiServer.DataAbstraction;

namespace Talvoria.Optimizely.CMS;

public interface ITalvoriaLanguageMapper
{
  CultureInfo MapLanguage(string language);
}

public class TalvoriaLanguageMapper(ILanguageBranchRepository languageBranchRepository) : ITalvoriaLanguageMapper
{
  public CultureInfo MapLanguage(string language)
  {
    var enabled = languageBranchRepository.ListEnabled().Select(l => l.Culture).ToList();
    var twoLetter = language?.Split('-', '_')[0];
    return enabled.FirstOrDefault(c => string.Equals(c.Name, language, StringComparison.OrdinalIgnoreCase))
      ?? enabled.FirstOrDefault(c => string.Equals(c.TwoLetterISOLanguageName, twoLetter, StringComparison.OrdinalIgnoreCase))
      ?? enabled.First();
  }
}
