// Stand-in of the Windows Phone platform: System.Windows.Documents (rich text content held as plain objects).
using System;

namespace System.Windows.Documents
{
    /// <summary>
    /// Rich text held as plain objects: paragraphs keep a collection of inlines such as text runs,
    /// and every element has a font size.
    /// </summary>
    public abstract class TextElement : DependencyObject
    {
        public double FontSize { get; set; } = 20;
    }

    public abstract class Block : TextElement { }
    public abstract class Inline : TextElement { }

    public sealed class Paragraph : Block
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
    }

    public sealed class Run : Inline
    {
        public string Text { get; set; } = "";
    }

    public sealed class InlineCollection : PresentationFrameworkCollection<Inline> { }
    public sealed class BlockCollection : PresentationFrameworkCollection<Block> { }
}
