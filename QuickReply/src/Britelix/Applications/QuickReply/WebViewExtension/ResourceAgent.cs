/*
 * Maps WebView request URLs to response content, taken either from resources embedded in the
 * running assembly or from files under the application base directory. The constructor registers
 * two host rules, and each rule carries one response template per resource type. GetAgentResponse
 * decodes the URL, picks the first rule whose host name appears in it and classifies the URL by
 * its ending. It then passes the relative path and the matching template to GetResource, which
 * copies the bytes into Content and sets StatusCode to 200. LoadLocalResponses separately fills
 * the resourceResponse list with file-based templates.
 */
using Britelix.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Britelix.Applications.QuickReply.WebViewExtension
{
    public class ResourceAgent
    {
        /// <summary>
        /// Filled by LoadLocalResponses and null until that method runs.
        /// </summary>
        public List<ResourceResponseDto> resourceResponse { get; set; }

        /// <summary>
        /// Host rules that GetAgentResponse checks in list order; the first rule whose UrlName
        /// occurs anywhere in the request URI handles the request, so list order decides between
        /// overlapping names.
        /// </summary>
        public List<WebAgentRules> WebAgentRules { get; set; }

        /// <summary>
        /// Replaces resourceResponse with five file-based templates (page, script, stylesheet,
        /// font, image), so each call drops the previous list together with any Content it held.
        /// </summary>
        public void LoadLocalResponses()
        {
            resourceResponse = new List<ResourceResponseDto>();
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Page,
                ReasonPhrase = "text/html",
                Headers = "Content-Type: text/html; charset=utf-8",
                RootPath = "wwwroot/"
            });
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Js,
                ReasonPhrase = "application/javascript",
                Headers = "content-type: application/javascript\naccept-ranges: bytes",
                RootPath = "wwwroot/"
            });

            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Css,
                ReasonPhrase = "text/css",
                Headers = "Content-Type: text/css; charset=utf-8",
                RootPath = "wwwroot/"
            });

            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Fonts,
                ReasonPhrase = "application/x-font-ttf",
                Headers = "Content-Type: application/x-font-ttf; charset=utf-8",
                RootPath = "wwwroot/"
            });
            // Images are read from the Knowledge folder rather than wwwroot.
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Image,
                ReasonPhrase = "image/jpg",
                Headers = "Content-Type:image/jpg;",
                RootPath = "Knowledge/"
            });
        }

        /// <summary>
        /// Builds the rule for the embedded-resource host: each template's RootPath is a manifest
        /// resource name prefix, and GetResource appends the request path to it with slashes turned
        /// into dots. There is no Video entry, so an .mp4 request on this host gets null.
        /// </summary>
        private WebAgentRules GetWebAgent(string urlName)
        {
            var webAgentRules = new WebAgentRules { UrlName = urlName };
            var resourceResponse = new List<ResourceResponseDto>();
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Resource,
                ResourceType = ResourceType.Page,
                ReasonPhrase = "text/html",
                Headers = "Content-Type: text/html; charset=utf-8",
                RootPath = "Britelix.Applications.QuickReply.wwwroot."
            });
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Resource,
                ResourceType = ResourceType.Js,
                ReasonPhrase = "application/javascript",
                Headers = "content-type: application/javascript\naccept-ranges: bytes",
                RootPath = "Britelix.Applications.QuickReply.wwwroot."
            });

            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Resource,
                ResourceType = ResourceType.Css,
                ReasonPhrase = "text/css",
                Headers = "Content-Type: text/css; charset=utf-8",
                RootPath = "Britelix.Applications.QuickReply.wwwroot."
            });
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Resource,
                ResourceType = ResourceType.Image,
                ReasonPhrase = "image/jpg",
                Headers = "Content-Type:image/jpg;",
                RootPath = "Britelix.Applications.QuickReply.wwwroot."
            });

            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Resource,
                ResourceType = ResourceType.Fonts,
                ReasonPhrase = "application/x-font-ttf",
                Headers = "Content-Type: application/x-font-ttf; charset=utf-8",
                RootPath = "Britelix.Applications.QuickReply.wwwroot."
            });

            webAgentRules.ResourceResponseRules = resourceResponse;
            return webAgentRules;
        }

        /// <summary>
        /// Builds the rule for the file-backed host: pages, scripts, styles and fonts come from
        /// wwwroot under the base directory, while images and mp4 video come from Knowledge. Each
        /// call creates fresh template objects, so the two hosts never share an instance.
        /// </summary>
        private WebAgentRules GetFilesAgent(string urlName)
        {
            var webAgentRules = new WebAgentRules { UrlName = urlName };
            var resourceResponse = new List<ResourceResponseDto>();
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Page,
                ReasonPhrase = "text/html",
                Headers = "Content-Type: text/html; charset=utf-8",
                RootPath = "wwwroot/"
            });
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Js,
                ReasonPhrase = "application/javascript",
                Headers = "content-type: application/javascript\naccept-ranges: bytes",
                RootPath = "wwwroot/"
            });

            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Css,
                ReasonPhrase = "text/css",
                Headers = "Content-Type: text/css; charset=utf-8",
                RootPath = "wwwroot/"
            });
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Fonts,
                ReasonPhrase = "application/x-font-ttf",
                Headers = "Content-Type: application/x-font-ttf; charset=utf-8",
                RootPath = "wwwroot/"
            });

            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Image,
                ReasonPhrase = "image/jpg",
                Headers = "Content-Type:image/jpg;",
                RootPath = "Knowledge/"
            });
            resourceResponse.Add(new ResourceResponseDto
            {
                AgentType = AgentType.Local,
                ResourceType = ResourceType.Video,
                ReasonPhrase = "video/mp4",
                Headers = "Content-Type:video/mp4;",
                RootPath = "Knowledge/"
            });
            webAgentRules.ResourceResponseRules = resourceResponse;
            return webAgentRules;
        }

        /// <summary>
        /// Registers the embedded host first and the file host second, which is the order
        /// GetAgentResponse tries them in.
        /// </summary>
        public ResourceAgent()
        {
            WebAgentRules = new List<WebAgentRules>();
            if (WebAgentRules == null || WebAgentRules.Count == 0)
            {
                WebAgentRules.Add(GetWebAgent("local.quickreply.example"));
                WebAgentRules.Add(GetFilesAgent("cos.quickreply.example"));
            }
        }

        /// <summary>
        /// Returns null when no host matches, when the matched rule has no template for the URL's
        /// type, or when GetResource finds nothing.
        /// </summary>
        public ResourceResponseDto GetAgentResponse(string requestUri)
        {
            // Percent-escaped URLs are decoded before matching, so a request for a name with
            // spaces or non-ASCII characters lines up with the stored name; WebUtility.UrlDecode
            // also turns '+' into a space, but only when a '%' is present.
            if (requestUri.Contains("%"))
            {
                requestUri = WebUtility.UrlDecode(requestUri);
            }

            foreach (var agent in WebAgentRules)
            {
                // The match is a substring test on the whole URI, not a parsed host comparison.
                // The loop returns inside this branch, so no later rule is tried once one matches,
                // even if the result is null.
                if (requestUri.Contains(agent.UrlName))
                {
                    if (requestUri == $"https://{agent.UrlName}/")
                    {
                        requestUri = $"https://{agent.UrlName}/index.html";
                    }
                    if (requestUri == $"http://{agent.UrlName}/")
                    {
                        requestUri = $"http://{agent.UrlName}/index.html";
                    }
                    var resourceType = GetResourceType(requestUri);
                    // Takes the first template with the same ResourceType. No template is ever of
                    // type Other, so an unrecognised ending returns null here; for example,
                    // app.js?v=2 does not end in .js, is classed as Other and gives null.
                    var valuesEntry = agent.ResourceResponseRules.Where(x => x.ResourceType == resourceType).FirstOrDefault();
                    if (valuesEntry == null) return null;
                    string path = requestUri.Replace($"https://{agent.UrlName}/", "").Replace($"http://{agent.UrlName}/", "");
                    return GetResource(path, valuesEntry);
                }
            }
            return null;
        }

        /// <summary>
        /// The template passed in is filled and returned as it is, not copied. Content and
        /// StatusCode are written onto the rule's own object, so the next request for the same host
        /// and type replaces them.
        /// </summary>
        public ResourceResponseDto GetResource(string path, ResourceResponseDto response)
        {

            if (response.AgentType == AgentType.Resource)
            {
                // Manifest resource names use dots for folders, so each slash in the path becomes
                // a dot, and any dots already in the file name stay as they are.
                var resPath = response.RootPath + path.Replace("/", ".");
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resPath))
                {
                    // No embedded resource has that name, so null is returned and the template is
                    // left untouched.
                    if (stream == null) return null;
                    // After the copy, Content is positioned after its last byte, so a reader must
                    // seek back to 0 before reading it.
                    response.Content = new MemoryStream();
                    stream.CopyTo(response.Content);
                    response.StatusCode = 200;
                    return response;
                }
            }
            else if (response.AgentType == AgentType.Local)
            {
                // A path containing a NUL character is refused before it reaches Path.GetFullPath.
                if (path.IndexOf('\0') >= 0) return null;
                // Resolves the template's folder under GlobalApp.BaseDirectory to an absolute,
                // normalised path.
                var rootDir = Path.GetFullPath(GlobalApp.BaseDirectory + "/" + response.RootPath);
                // The trailing separator makes the prefix test below stop exactly at the folder
                // boundary; without it, a sibling folder such as wwwroot2 would also start with
                // wwwroot.
                if (!rootDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    rootDir += Path.DirectorySeparatorChar;
                }
                // GetFullPath collapses . and .. segments. A path like ../app.config therefore
                // resolves to a file beside wwwroot, outside rootDir, and the next check refuses
                // it.
                var resPath = Path.GetFullPath(rootDir + path);
                if (!resPath.StartsWith(rootDir, StringComparison.OrdinalIgnoreCase)) return null;
                // A missing file gives null rather than an exception.
                if (!File.Exists(resPath)) return null;
                // Opens the file read-only and copies it whole into memory; FileStream's default
                // read sharing lets other readers open the file at the same time.
                using (Stream stream = new FileStream(resPath, FileMode.Open, FileAccess.Read))
                {
                    if (stream == null) return null;
                    response.Content = new MemoryStream();
                    stream.CopyTo(response.Content);
                    response.StatusCode = 200;
                    return response;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Classifies by how the URI ends, checking in a fixed order. The comparisons are ordinal
        /// and case-sensitive, so IMG.PNG is classed as Other.
        /// </summary>
        private static ResourceType GetResourceType(string requestUri)
        {
            // Any URI containing '#' is classed as Page by swapping in a fixed index.html URL. The
            // swap affects only this method, so the caller still builds its path from the original
            // URI.
            if (requestUri.Contains("#"))
            {
                requestUri = "https://local.quickreply.example/index.html";
            }
            // Page is tested first, so the '#' substitution above always lands in this branch.
            if (IsHtmlPage(requestUri))
            {
                return ResourceType.Page;
            }
            else if (IsCssFile(requestUri))
            {
                return ResourceType.Css;
            }
            else if (IsJsFile(requestUri))
            {
                return ResourceType.Js;
            }
            else if (IsImageFile(requestUri))
            {
                return ResourceType.Image;
            }
            else if (IsFontFile(requestUri))
            {
                return ResourceType.Fonts;
            }
            else if (IsVideoFile(requestUri))
            {
                return ResourceType.Video;
            }
            return ResourceType.Other;
        }

        private static bool IsHtmlPage(string uri)
        {
            return uri.EndsWith(".html", StringComparison.Ordinal) ||
                   uri.EndsWith(".htm", StringComparison.Ordinal);
        }

        private static bool IsCssFile(string uri)
        {
            return uri.EndsWith(".css", StringComparison.Ordinal);
        }

        private static bool IsJsFile(string uri)
        {
            return uri.EndsWith(".js", StringComparison.Ordinal);
        }

        /// <summary>
        /// Every image ending, .png and .gif included, maps to the same Image template.
        /// </summary>
        private static bool IsImageFile(string uri)
        {
            return uri.EndsWith(".ico", StringComparison.Ordinal) ||
                   uri.EndsWith(".png", StringComparison.Ordinal) ||
                   uri.EndsWith(".jpg", StringComparison.Ordinal) ||
                   uri.EndsWith(".jpeg", StringComparison.Ordinal) ||
                   uri.EndsWith(".gif", StringComparison.Ordinal);
        }

        private static bool IsFontFile(string uri)
        {
            return uri.EndsWith(".ttf", StringComparison.Ordinal);
        }
        
        private static bool IsVideoFile(string uri)
        {
            return uri.EndsWith(".mp4", StringComparison.Ordinal);
        }

    }

    /// <summary>
    /// Serves first as a response template and, after GetResource, as the loaded response.
    /// Depending on AgentType, RootPath is either a manifest resource prefix or a folder relative
    /// to the base directory, and ReasonPhrase holds the MIME type text.
    /// </summary>
    public class ResourceResponseDto
    {
        public string RootPath { get; set; }
        /// <summary>
        /// 代理方式
        /// </summary>
        public AgentType AgentType { get; set; }
        /// <summary>
        /// 内容流
        /// </summary>
        public MemoryStream Content { get; set; }
        /// <summary>
        /// 内容类型
        /// </summary>
        public string ReasonPhrase { get; set; }

        /// <summary>
        /// Raw header text, with several headers separated by newline characters.
        /// </summary>
        public string Headers { get; set; }
        /// <summary>
        /// 状态码
        /// </summary>
        public int StatusCode { get; set; }
        /// <summary>
        /// 资源类型
        /// </summary>
        public ResourceType ResourceType { get; set; }


    }

    /// <summary>
    /// Ties a host name to its per-type templates; GetAgentResponse uses the first template whose
    /// ResourceType matches.
    /// </summary>
    public class WebAgentRules
    {
        public string UrlName { get; set; }

        public List<ResourceResponseDto> ResourceResponseRules { get; set; }
    }
}
