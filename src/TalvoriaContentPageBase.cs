/*
 * CMS page type that stores one delivered page as editable content: its description, version,
 * project id, page key and imported HTML. It implements ITalvoriaPageContent.
 */
using EPiServer.Core;
using EPiServer.Web;
using System.ComponentModel.DataAnnotations;
using System;

namespace Talvoria.Optimizely.CMS
{
    public class TalvoriaContentPageBase : PageData, ITalvoriaPageContent
    {
        public virtual string Description { get; set; }

        public virtual int Version { get; set; }

        public virtual string ProjectId { get; set; }
        
        public virtual string PageKey { get; set; }

        /// <summary>
        /// These attributes give editors a labelled multi-line text area for the HTML instead of a
        /// single-line box.
        /// </summary>
        [Display(
            Name = "Imported HTML",
            Description = "The HTML generated in Talvoria"
        )]
        [UIHint(UIHint.Textarea)]
        public virtual string ImportedHtml { get; set; }
    }
}
