// Missing class of this part, written from its callers: the template links of a web project (WebProjectSettingsTemplateLink.TemplateLinks).
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection
{
    public class WebSettingsTemplateLinkCollection : List<WebSettingsTemplateLink>
    {
    }
}
