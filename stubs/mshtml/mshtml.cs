// Stand-in de l'interop COM mshtml (Internet Explorer) pour IxneVio.Utils.MergeCorrections :
// seuls les membres qu'il appelle sont là ; l'analyse du HTML est confiée à HtmlAgilityPack.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLElement
    {
        string tagName { get; }
        string outerHTML { get; }
        object getAttribute(string strAttributeName, int lFlags);
    }

    public interface IHTMLDocument2
    {
        void write(params object[] psarray);
        IEnumerable all { get; }
    }

    public class HTMLDocument : IHTMLDocument2
    {
        private readonly HtmlDocument _document = new HtmlDocument { OptionOutputOriginalCase = true };
        private readonly System.Text.StringBuilder _source = new System.Text.StringBuilder();

        public void write(params object[] psarray)
        {
            foreach (object part in psarray)
                _source.Append(part);
            _document.LoadHtml(_source.ToString());
        }

        // Tous les éléments du document, dans l'ordre du texte
        public IEnumerable all
        {
            get
            {
                return _document.DocumentNode.Descendants()
                    .Where(node => node.NodeType == HtmlNodeType.Element)
                    .Select(node => (IHTMLElement)new HTMLElement(node)).ToList();
            }
        }
    }

    internal class HTMLElement : IHTMLElement
    {
        private readonly HtmlNode _node;

        internal HTMLElement(HtmlNode node)
        {
            _node = node;
        }

        public string tagName { get { return _node.Name.ToUpperInvariant(); } }

        public string outerHTML { get { return _node.OuterHtml; } }

        /// <summary>
        /// In this stub lFlags is ignored and the lookup goes through HtmlAgilityPack, whereas in
        /// mshtml lFlags chooses case-sensitive lookup or the form of the returned value.
        /// </summary>
        public object getAttribute(string strAttributeName, int lFlags)
        {
            HtmlAttribute attribute = _node.Attributes[strAttributeName];
            return attribute == null ? null : HtmlEntity.DeEntitize(attribute.Value);
        }
    }
}
