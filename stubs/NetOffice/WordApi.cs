// Stand-in for the NetOffice library and for Microsoft Word behind it, which these machines lack.
// It holds only the members that OpenInWord calls. A document is its text in memory: Open reads a
// file, SaveAs2 writes the text out, and making the application visible prints every open
// document to standard output, where a person at a terminal sees what Word would show.
using System;
using System.Collections.Generic;
using System.IO;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class Application
    {
        private bool visible;

        public Application()
        {
            Documents = new Documents();
        }

        public Documents Documents { get; }

        public WdAlertLevel DisplayAlerts { get; set; }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (visible)
                {
                    foreach (Document document in Documents.Items)
                    {
                        Console.Out.WriteLine(document.Content);
                    }
                }
            }
        }

        public void Quit()
        {
            foreach (Document document in Documents.Items.ToArray())
            {
                document.Close(WdSaveOptions.wdDoNotSaveChanges);
            }
        }

        public void Dispose()
        {
        }
    }

    public class Documents
    {
        internal readonly List<Document> Items = new List<Document>();

        /// <summary>
        /// A missing file throws FileNotFoundException, as Word fails to open it.
        /// </summary>
        public Document Open(string path)
        {
            return Track(new Document(this, File.ReadAllText(path)));
        }

        public Document Add()
        {
            return Track(new Document(this, ""));
        }

        private Document Track(Document document)
        {
            Items.Add(document);
            return document;
        }
    }

    public class Document
    {
        private readonly Documents owner;

        internal Document(Documents owner, string content)
        {
            this.owner = owner;
            Content = content;
        }

        internal string Content { get; set; }

        public void SaveAs2(string path, WdSaveFormat format)
        {
            File.WriteAllText(path, Content);
        }

        public void Close(WdSaveOptions options)
        {
            owner.Items.Remove(this);
        }

        public Range Range()
        {
            return new Range(this);
        }

        public void Dispose()
        {
        }
    }

    public class Range
    {
        private readonly Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Reading gives the document's content; setting copies that content into this document.
        /// </summary>
        public Range FormattedText
        {
            get => this;
            set => document.Content = value.document.Content;
        }
    }
}

namespace NetOffice.WordApi.Enums
{
    public enum WdAlertLevel
    {
        wdAlertsNone = 0
    }

    public enum WdSaveFormat
    {
        wdFormatXMLDocument = 12
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }
}
