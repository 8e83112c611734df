/*
 * Minimal IWebEnvironment that returns the project it was built with. The explicit Project member
 * is marked JsonIgnore, so it is left out of JSON serialization.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

public class SimpleWebEnvironment : IWebEnvironment
{
    private WebProject project;


    public SimpleWebEnvironment(WebProject project)
    {
        this.project = project;
    }


    [JsonIgnore]
    WebProject IWebEnvironment.Project => this.project;
}
