/*
 * Fills HTML templates with values read from model objects and uses the EvoPdf converter to turn
 * them into an A4 PDF, which is written to a file. The public entry point configures one converter
 * and attaches optional header and footer HTML. It then converts the main template into a
 * document, may place a closing block near the end, and saves. AddModelToTemplate fills a
 * template: it replaces bracketed tokens with HTML-encoded string values and repeats sections over
 * lists, resolving each dotted path through FollowPropertyPath. The converter is the state shared
 * between steps: the footer reads the orientation already set on it, and the closing block reads
 * the summary recorded during conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace EvoHtmlToPdfExtension
{
    /// <summary>
    /// Holds only the license key; each generation call creates and configures its own converter,
    /// so calls share no converter state.
    /// </summary>
    public class EvoHtmlToPdfHelper
    {
        private string licenseKey;

        /// <summary>
        /// The key is stored as given and is assigned to every converter this instance creates;
        /// nothing here checks it.
        /// </summary>
        public EvoHtmlToPdfHelper(string licenseKey)
        {
            this.licenseKey = licenseKey;
        }

        /// <summary>
        /// Overload without a closing block: it passes null for the last template and model and
        /// uses object as their type, so the null template makes the full overload skip
        /// AddLastArea.
        /// </summary>
        public void GeneratePdfFromHtmlTemplate<TModelMain, TModelHeader, TModelFooter>(
            string filePath,
            string mainTemplate,
            string headerTemplate,
            string footerTemplate,
            TModelMain mainModel,
            TModelHeader headerModel,
            TModelFooter footerModel, bool landscape
        )
        {
            GeneratePdfFromHtmlTemplate<TModelMain, TModelHeader, TModelFooter, object>(
                filePath,
                mainTemplate,
                headerTemplate,
                footerTemplate,
                null,
                mainModel,
                headerModel,
                footerModel,
                null,
                landscape
            );
        }

        /// <summary>
        /// A null or blank header or footer template hides that area, and a null or empty last
        /// template skips the closing block. With a null model, a template is converted with its
        /// tokens left as literal text.
        /// </summary>
        public void GeneratePdfFromHtmlTemplate<
            TModelMain,
            TModelHeader,
            TModelFooter,
            TModelLast
        >(
            string filePath,
            string mainTemplate,
            string headerTemplate,
            string footerTemplate,
            string lastTemplate,
            TModelMain mainModel,
            TModelHeader headerModel,
            TModelFooter footerModel,
            TModelLast lastModel,
            bool landscape
        )
        {
            // Create the PDF converter
            var htmlToPdfConverter = new EvoPdf.PdfConverter();

            // set the license key
            htmlToPdfConverter.LicenseKey = licenseKey;

            // disables copying text from the document
            htmlToPdfConverter.PdfSecurityOptions.CanCopyContent = false;

            // set the pdf page size
            htmlToPdfConverter.PdfDocumentOptions.PdfPageSize = EvoPdf.PdfPageSize.A4;

            // set the pdf compression level
            htmlToPdfConverter.PdfDocumentOptions.PdfCompressionLevel = EvoPdf
                .PdfCompressionLevel
                .Best;

            // set pdf page orientation
            htmlToPdfConverter.PdfDocumentOptions.PdfPageOrientation = landscape
                ? EvoPdf.PdfPageOrientation.Landscape
                : EvoPdf.PdfPageOrientation.Portrait;
            
            // Orientation must be set before this pair runs, because AddFooterArea reads it back
            // from the converter to choose the font size and text offset. Calling these earlier
            // would make the footer follow whatever orientation the converter held before.
            AddHeaderArea<TModelHeader>(htmlToPdfConverter, headerTemplate, headerModel);
            AddFooterArea<TModelFooter>(htmlToPdfConverter, footerTemplate, footerModel);

            // set whether the HTML content is scaled to fit the page width
            htmlToPdfConverter.PdfDocumentOptions.FitWidth = true;

            // set whether the HTML content is scaled to fit the page height
            htmlToPdfConverter.PdfDocumentOptions.FitHeight = false;


            htmlToPdfConverter.PdfDocumentOptions.StretchToFit = true;

            // set whether to embed the True Type font in the PDF document; default value is true
            htmlToPdfConverter.PdfDocumentOptions.EmbedFonts = true;

            // set whether to create links on the text that represents URLs; default value is false
            htmlToPdfConverter.PdfDocumentOptions.LiveUrlsEnabled = true;

            // set whether the JavaScript code is enabled during conversion; default value is false
            htmlToPdfConverter.JavaScriptEnabled = true;
            htmlToPdfConverter.PdfDocumentOptions.JpegCompressionEnabled = true;

            // The empty parent key lets every token in the main template qualify, each resolved
            // from the root of mainModel.
            string htmlToConvert = AddModelToTemplate<TModelMain>(
                mainTemplate,
                mainModel,
                string.Empty
            );
            // The conversion returns a document object rather than saved bytes, so pages and
            // elements can still be added. It also fills the converter's ConversionSummary, which
            // AddLastArea reads, so the closing block has to follow this call.
            var doc = htmlToPdfConverter.GetPdfDocumentObjectFromHtmlString(htmlToConvert);

            // This check uses IsNullOrEmpty, unlike the whitespace checks for header and footer,
            // so a whitespace-only last template still reaches AddLastArea.
            if (!string.IsNullOrEmpty(lastTemplate))
            {
                AddLastArea<TModelLast>(htmlToPdfConverter, doc, lastTemplate, lastModel);
            }

            // FileMode.Create creates the file or overwrites an existing one, and the using block
            // closes the stream even if Save throws.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                doc.Save(fs);
            }
        }

        /// <summary>
        /// Adds the filled header template as one HTML element with a fixed header height of 20; a
        /// null or whitespace template switches the header off instead.
        /// </summary>
        private void AddHeaderArea<TModelHeader>(
            EvoPdf.PdfConverter pdfConverter,
            string headerTemplate,
            TModelHeader headerModel
        )
        {
            if (!string.IsNullOrWhiteSpace(headerTemplate))
            {
                var htmlHeaderTemplate = AddModelToTemplate<TModelHeader>(
                    headerTemplate,
                    headerModel,
                    string.Empty
                );
                // create the header HTML element to be added in the header
                var headerHtmlElement = new EvoPdf.HtmlToPdfElement(htmlHeaderTemplate, null);

                // the header HTML is stretched to fit the pdf page width
                headerHtmlElement.StretchToFit = true;
                // enable the header display
                pdfConverter.PdfDocumentOptions.ShowHeader = true;

                // add the header HTML to the PDF page
                pdfConverter.PdfHeaderOptions.AddElement(headerHtmlElement);

                // set the header height
                pdfConverter.PdfHeaderOptions.HeaderHeight = 20;
            }
            else
            {
                // disable the header display
                pdfConverter.PdfDocumentOptions.ShowHeader = false;
            }
        }

        /// <summary>
        /// The page-number text is built in every case but added only together with a footer
        /// template. Without one the footer is hidden, so pages carry no page numbers from this
        /// method.
        /// </summary>
        private void AddFooterArea<TModelFooter>(
            EvoPdf.PdfConverter pdfConverter,
            string footerTemplate,
            TModelFooter footerModel
        )
        {
            // The orientation is read back from the converter, so the caller must set it first.
            bool landscape =
                pdfConverter.PdfDocumentOptions.PdfPageOrientation
                == EvoPdf.PdfPageOrientation.Landscape;
            var fontSize = landscape ? 10 : 7;
            // The vertical offset depends on the converter's current FooterHeight. With a footer
            // height of 60, for example, landscape gives 27 and portrait gives 25.
            var titleOffset = landscape
                ? pdfConverter.PdfFooterOptions.FooterHeight - 33
                : pdfConverter.PdfFooterOptions.FooterHeight - 35;
            // The element starts at x 0 but is right-aligned. The 18 trailing spaces keep the
            // visible text away from the right edge of the footer.
            var titleHtmlElement = new EvoPdf.TextElement(
                0,
                titleOffset,
                "Page : &p; / &P;" + new string(' ', 18),
                new Font(new FontFamily("Arial"), fontSize, GraphicsUnit.Point)
            );
            titleHtmlElement.EmbedSysFont = true;
            titleHtmlElement.TextAlign = EvoPdf.HorizontalTextAlign.Right;

            if (!string.IsNullOrWhiteSpace(footerTemplate))
            {
                var htmlFooterTemplate = AddModelToTemplate<TModelFooter>(
                    footerTemplate,
                    footerModel,
                    string.Empty
                );
                // create the footer HTML element to be added in the page footer
                var footerHtmlElement = new EvoPdf.HtmlToPdfElement(htmlFooterTemplate, null);

                // the footer HTML is stretched to fit the pdf page width
                footerHtmlElement.StretchToFit = true;
                // enable the footer display
                pdfConverter.PdfDocumentOptions.ShowFooter = true;

                // add the footer HTML to the PDF page
                pdfConverter.PdfFooterOptions.AddElement(footerHtmlElement);
                // Both elements go into the same footer area: the filled template first, then the
                // page-number text.
                pdfConverter.PdfFooterOptions.AddElement(titleHtmlElement);
            }
            else
            {
                // disable the footer display
                pdfConverter.PdfDocumentOptions.ShowFooter = false;
            }
        }

        /// <summary>
        /// Places the filled closing template at a fixed height above the footer. It goes on the
        /// last content page when enough space remains below the content, otherwise on a newly
        /// appended page.
        /// </summary>
        private void AddLastArea<TModelLast>(
            EvoPdf.PdfConverter pdfConverter,
            EvoPdf.Document document,
            string lastTemplate,
            TModelLast lastModel
        )
        {
            // ConversionSummary describes the conversion this converter has just done, so this
            // method only works after GetPdfDocumentObjectFromHtmlString has run on the same
            // converter.
            var conversionSummary = pdfConverter.ConversionSummary;
            var lastPage = document.Pages[conversionSummary.LastPageIndex];

            // get the last content rectangle in "last" page
            var lastContentRect = conversionSummary.LastPageRectangle;
            EvoPdf.HtmlToPdfElement footerHtmlElement = null;

            var htmlLastTemplate = AddModelToTemplate<TModelLast>(
                lastTemplate,
                lastModel,
                string.Empty
            );

            // number of pixels to allocate for the "end of report" logo and image
            var adEndReportSize = 200;
            // accept a minimum of 20 pixels after the last content
            var minLogoOffset = adEndReportSize + 20;

            // get the pixels after the last content
            var bottomSpaceAfterLastContent = lastPage.PageSize.Height - lastContentRect.Bottom - pdfConverter.PdfFooterOptions.FooterHeight;
            // This is the top edge used for the block in either case: 200 above the footer. With a
            // page height of 842 and a footer height of 50, it is 842 - 50 - 200 = 592.
            var bottomSpaceAfterHeader = lastPage.PageSize.Height - pdfConverter.PdfFooterOptions.FooterHeight - adEndReportSize;

            // With the same numbers, content ending at 600 leaves 842 - 600 - 50 = 192, which is
            // at most 220, so a new page is used. Content ending at 400 leaves 392, so the block
            // stays on the page, starting 192 below the content. Any space above 220 leaves a gap
            // of more than 20.
            if (bottomSpaceAfterLastContent <= minLogoOffset)
            {
                // add the footer in a new page
                EvoPdf.PdfPage extraLastPage = document.Pages.AddNewPage();

                // add the "end of report" logo to the "last" page
                footerHtmlElement = new EvoPdf.HtmlToPdfElement(
                    0,
                    bottomSpaceAfterHeader,
                    htmlLastTemplate,
                    null
                );
                // The new page gets the same top edge, so the block sits at the same height it
                // would have had on the last page.
                extraLastPage.AddElement(footerHtmlElement);
            }
            else
            {
                // add the "end of report" logo to the "last" page
                footerHtmlElement = new EvoPdf.HtmlToPdfElement(
                    0,
                    bottomSpaceAfterHeader,
                    htmlLastTemplate,
                    null
                );
                lastPage.AddElement(footerHtmlElement);
            }
        }

        /// <summary>
        /// parentKey is the dotted prefix of a section being repeated. Only tokens starting with it
        /// are handled, and the prefix is removed before the path is resolved against the item.
        /// Tokens in a section without the prefix stay untouched and are filled from the enclosing
        /// model in a later pass.
        /// </summary>
        private string AddModelToTemplate<TModel>(
            string template,
            TModel model,
            string parentKey
        )
        {
            // Returns the template unchanged when it is blank or the model is null. Tokens are
            // written in square brackets, for example "[Name]" or "[Items[0].Title]"; a token may
            // hold bracketed indexes, so its content runs to the bracket that closes it. Passes
            // repeat until no tokens remain or a pass leaves the token count unchanged, so tokens
            // that nothing resolves still end the loop.
            if (!string.IsNullOrWhiteSpace(template) && model != null)
            {
                var contentRegex = new Regex(@"\[(?<content>[^\[\]]*(?:\[[^\[\]]*\][^\[\]]*)*)\]");
                bool done = false;
                int matchesCount = 0;
                while (!done)
                {
                    var matches = contentRegex.Matches(template);
                    // The count is taken before this pass changes anything; the check after the
                    // pass compares against it.
                    matchesCount = matches.Count;
                    for (int index = 0; index < matches.Count; index++)
                    {
                        var match = matches[index];

                        // Group 1 is the named content group, the token text without its outer
                        // brackets.
                        var key = match.Groups[1].Value;

                        // With an empty parent key every token qualifies; with a prefix such as
                        // "Items.", only tokens like "Items.Title" do.
                        if (
                            (
                                !string.IsNullOrWhiteSpace(parentKey)
                                && key.StartsWith(parentKey)
                            )
                            || (string.IsNullOrWhiteSpace(parentKey))
                        )
                        {
                            // A token opens a repeated section when the template also holds a
                            // matching closing token with a leading slash, such as "[/Items]" for
                            // "[Items]".
                            bool isCollection = template.Contains(string.Format("[/{0}]", key));

                            if (isCollection)
                            {
                                // The key goes into the pattern as written. The lazy match with
                                // Singleline lets a section span lines and end at the first
                                // matching closing token.
                                string regexTemplate = string.Format(
                                    @"(?:\[{0}\])(?<content>.*?)(?:\[\/{0}\])",
                                    key
                                );

                                var regex = new Regex(
                                    regexTemplate,
                                    RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace
                                );

                                // Only the first section with this key provides the sub-template.
                                string extractedSubTemplate = regex
                                    .Match(template)
                                    .Groups["content"]
                                    .Value;

                                StringBuilder sb = new StringBuilder();

                                // The sub-template is repeated only when the value implements the
                                // generic IList<>. For any other value, or null, the builder stays
                                // empty and the whole section is replaced by nothing.
                                var rawCollectionValue = FollowPropertyPath(model, key);
                                foreach (
                                    Type interfaceType in rawCollectionValue == null
                                        ? Type.EmptyTypes
                                        : rawCollectionValue.GetType().GetInterfaces()
                                )
                                {
                                    if (
                                        interfaceType.IsGenericType
                                        && interfaceType.GetGenericTypeDefinition()
                                            == typeof(IList<>)
                                    )
                                    {
                                        IList rawList = rawCollectionValue as IList;
                                        foreach (var item in rawList)
                                        {
                                            // Each item fills its own copy of the sub-template
                                            // with the prefix "key.", and AppendLine adds a line
                                            // break after each copy. For
                                            // "[Items][Items.Title][/Items]" and items titled A
                                            // and B, the result is "A", a line break, "B" and a
                                            // line break.
                                            sb.AppendLine(
                                                AddModelToTemplate(
                                                    extractedSubTemplate,
                                                    item,
                                                    string.Format("{0}.", key)
                                                )
                                            );
                                        }
                                        // Stops after the first IList<> interface so the items are
                                        // written only once.
                                        break;
                                    }
                                }

                                string regexTemplateToReplace = string.Format(
                                    @"(?:\[{0}\])(?<content>.*?)(?:\[\/{0}\])",
                                    key
                                );

                                Regex second = new Regex(
                                    regexTemplateToReplace,
                                    RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace
                                );

                                // Regex.Replace replaces every section with this key, and each
                                // gets the same expansion, built from the first section's
                                // sub-template.
                                template = second.Replace(template, sb.ToString());
                                // Leaves the pass because the remaining matches point into the
                                // template as it was before the replacement; the next while pass
                                // rescans.
                                break;
                            }
                            else
                            {
                                // Removes the section prefix before resolving, so "Items.Title"
                                // with prefix "Items." looks up "Title" on the item. Only string
                                // values are inserted: null and non-string values, numbers
                                // included, become empty text after HTML encoding.
                                var value = FollowPropertyPath(model, key.Remove(0, parentKey.Length));
                                // String.Replace replaces every occurrence, so later duplicate
                                // matches in this pass find nothing left to change.
                                template = template
                                    .Replace(
                                        string.Format("[{0}]", key),
                                        WebUtility.HtmlEncode(
                                            value as string
                                                ?? string.Empty
                                        )
                                    );
                            }
                        }
                    }
                    matches = contentRegex.Matches(template);
                    // The scan runs again after the substitutions, and the loop ends when no
                    // tokens remain or the count equals the one from the start of the pass.
                    done = matches.Count == 0 || matches.Count == matchesCount;
                }
            }
            return template;
        }

        /// <summary>
        /// Walks a dotted path through public properties of each value's runtime type and returns
        /// the final value. A null value or path throws ArgumentNullException.
        /// </summary>
        private object FollowPropertyPath<TModel>(TModel value, string path)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            Type currentType = value.GetType();
            object propertyValue = value;

            // Each segment is a property name, optionally followed by a single bracketed index,
            // such as "Items[2]".
            foreach (string propertyName in path.Split('.'))
            {
                if (currentType != null)
                {
                    PropertyInfo property = null;
                    // Only a bracket after at least one character counts as an index; a segment
                    // starting with "[" is looked up under its full text.
                    var startIndex = propertyName.IndexOf("[");
                    var endIndex = propertyName.IndexOf("]");
                    property = currentType.GetProperty(
                        startIndex > 0 ? propertyName.Substring(0, startIndex) : propertyName
                    );
                    // A segment with no matching property leaves the current value and type
                    // unchanged, so the walk goes on from the same object.
                    if (property != null)
                    {
                        propertyValue = property.GetValue(propertyValue, null);
                        if (startIndex > 0)
                        {
                            // The index is the text between the first "[" and the first "]", so
                            // "Items[2]" gives "2".
                            string index = propertyName.Substring(
                                startIndex + 1,
                                endIndex - startIndex - 1
                            );

                            // Dictionaries and lists are recognised through their generic
                            // interfaces. Any other value keeps the property value itself, with
                            // the index ignored.
                            foreach (
                                Type interfaceType in propertyValue.GetType().GetInterfaces()
                            )
                            {
                                if (
                                    interfaceType.IsGenericType
                                    && interfaceType.GetGenericTypeDefinition()
                                        == typeof(IDictionary<,>)
                                )
                                {
                                    // The helper is found by name and closed over the interface's
                                    // own type arguments, so the typed indexer can be called from
                                    // an object. Exceptions thrown inside arrive wrapped in
                                    // TargetInvocationException.
                                    var extractDictMethod = typeof(EvoHtmlToPdfHelper)
                                        .GetMethod("GetDictionaryElement", BindingFlags.NonPublic | BindingFlags.Static)
                                        .MakeGenericMethod(interfaceType.GetGenericArguments());
                                    propertyValue = extractDictMethod.Invoke(
                                        null,
                                        new object[] { propertyValue, index }
                                    );
                                    break;
                                }

                                if (
                                    interfaceType.IsGenericType
                                    && interfaceType.GetGenericTypeDefinition()
                                        == typeof(IList<>)
                                )
                                {
                                    // Arrays and List<T> both expose IList<>, so both are indexed
                                    // through this branch.
                                    var rawListMethod = typeof(EvoHtmlToPdfHelper)
                                        .GetMethod("GetListElement", BindingFlags.NonPublic | BindingFlags.Static)
                                        .MakeGenericMethod(interfaceType.GetGenericArguments());

                                    propertyValue = rawListMethod.Invoke(
                                        null,
                                        new object[] { propertyValue, index }
                                    );
                                    break;
                                }
                            }
                        }
                        // A null value clears the type, and the next segment then returns null
                        // instead of reading a property.
                        currentType = propertyValue != null ? propertyValue.GetType() : null;
                    }
                }
                else
                {
                    return null;
                }
            }

            // An empty path or unknown names can leave this as the root object itself.
            return propertyValue;
        }

        private static TValue GetDictionaryElement<TKey, TValue>(
            IDictionary<TKey, TValue> dict,
            object index
        )
        {
            // The index text is converted to the key type. For example, "5" becomes 5 for int
            // keys; text that does not convert throws, and a missing key follows the dictionary's
            // own indexer.
            TKey convertedIndex = (TKey)Convert.ChangeType(index, typeof(TKey));
            return dict[convertedIndex];
        }

        private static T GetListElement<T>(IList<T> list, object index)
        {
            // "2" converts to 2; the list's indexer handles out-of-range values itself.
            return list[Convert.ToInt32(index)];
        }
    }
}
