/*
 * Rewrites the src values of an HTML disclaimer template so that local images are collected into a
 * CompositionImages list. A regex finds every double-quoted src value and the evaluator replaces
 * it. Web and data sources stay unchanged, and file URLs are stripped to paths and URL-decoded.
 * Relative paths are resolved against the base path, and each file found on disk is added to the
 * list, with its src replaced by the name the list returns. A source whose file is not found is
 * cut down to its bare file name.
 */
using System;
using System.Text.RegularExpressions;
using ER.Shared.Settings.Disclaimers;
using System.IO;
using System.Web;

namespace SettingsConverter.ExchangeRulesPro1
{
    internal class DisclaimerTemplateHtmlImagesHarvester
    {
        private CompositionImages m_listImages;
        /// <summary>
        /// Matches only the text between src=" and the next double quote, so the attribute name and
        /// quotes stay intact; single-quoted or unquoted values are not matched.
        /// </summary>
        private Regex m_regex =
            new Regex("(?<=src\\s*=\\s*\")[^\"]*?(?=\")", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

        public DisclaimerTemplateHtmlImagesHarvester(CompositionImages imagesList)
        {
            m_listImages = imagesList;
        }

        public string Proceed(string strHtmlSource, string strBasePath)
        {
            if (String.IsNullOrEmpty(strHtmlSource))
                return strHtmlSource;

            MatchEvaluator evaluator = delegate(Match match)
            {
                string strSourceFilePath = match.Value;

                // url's are ignored
                //
                if (IsExternalUrl(strSourceFilePath) || IsInlinedImage(strSourceFilePath))
                    return strSourceFilePath;

                if (strSourceFilePath.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    strSourceFilePath = strSourceFilePath.Replace("file:///", String.Empty);
                    strSourceFilePath = strSourceFilePath.Replace("file://", String.Empty);
                }

                strSourceFilePath = strSourceFilePath.Replace("&amp;", "&");
                // The file name is taken before URL decoding, so the fallback src keeps its
                // encoded form.
                string strFileName = Path.GetFileName(strSourceFilePath);
                strSourceFilePath = DecodeImageSrc(strSourceFilePath);

                if (File.Exists("//" + strSourceFilePath))
                {
                    
                    strSourceFilePath = "//" + strSourceFilePath;
                    return m_listImages.Add(strSourceFilePath).FileName;
                }

                // make sure, file does exist
                //
                if (!Path.IsPathRooted(strSourceFilePath))
                {
                    // A relative source whose file name is already in the list is reused without
                    // touching the disk.
                    if (ImageExistsInCompositionImages(strFileName)) return strFileName;

                    strSourceFilePath = Path.Combine(strBasePath, strSourceFilePath);
                }

                if (!File.Exists(strSourceFilePath))
                {
                    return strFileName;
                }

                return m_listImages.Add(strSourceFilePath).FileName;
            };

            return m_regex.Replace(strHtmlSource, evaluator);
        }

        private string DecodeImageSrc(string strSourceFilePath)
        {
            string root = string.Empty;
            if (Path.IsPathRooted(strSourceFilePath))
            {
                root = Path.GetPathRoot(strSourceFilePath);
                strSourceFilePath = strSourceFilePath.Substring(root.Length);
            }

            // A plus sign is protected as %2B so UrlDecode keeps it. Each backslash-separated part
            // is then decoded and rejoined under the root, so C:\My%20Images\a+b.png becomes C:\My
            // Images\a+b.png.
            strSourceFilePath = strSourceFilePath.Replace("+", "%2B");
            var pathParts = strSourceFilePath.Split('\\');
            foreach(var part in pathParts)
            {
                root = Path.Combine(root, HttpUtility.UrlDecode(part));
            }
            return root;
        }

        private bool ImageExistsInCompositionImages(string strSourceFileName)
        {
            foreach (CompositionImage imageData in m_listImages)
            {
                if (imageData.FileName == strSourceFileName) return true;
            }

            return false;
        }

        private static bool IsExternalUrl(string strSourceFilePath)
        {
            if (strSourceFilePath.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                return true;

            if (strSourceFilePath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        private static bool IsInlinedImage(string strImageSource)
        {
            return strImageSource.StartsWith("data:image", StringComparison.OrdinalIgnoreCase);
        }
    }
}
