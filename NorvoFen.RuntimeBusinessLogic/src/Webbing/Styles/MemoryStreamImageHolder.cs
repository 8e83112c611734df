/*
 * Holds an image either as encoded bytes, decoded on first access, or as a ready Image supplied by
 * the caller. Only byte-backed holders dispose what they create; the Image constructor sets
 * _noDispose, so the caller's image is left alone. The decoding stream is kept alongside the image
 * because GDI+ needs the source stream to stay open for as long as an Image created from it is in
 * use.
 */
using System;
using System.Drawing;
using System.IO;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
    /// <summary>
    /// Memory stores an image and loads it only when it is needed.
    /// </summary>
    public class MemoryStreamImageHolder : IDisposable
    {
        readonly byte[] _bytes;
        Image _image;
        private MemoryStream _stream;
        private readonly bool _noDispose;

        public object Tag { get; set; }

        public string Name { get; set; }

        public MemoryStreamImageHolder(byte[] bytes)
        {
            _bytes = bytes;
        }

        public MemoryStreamImageHolder(Image image)
        {
            _image = image;
            _noDispose = true;
        }

        public Image Image
        {
            get
            {
                // Decodes once and caches the result; null or empty bytes give null. After
                // disposal the bytes remain, so a later access decodes again.
                if (_image == null && _bytes != null && _bytes.Length > 0)
                {
                    _stream = new MemoryStream(_bytes);
                    _image = Image.FromStream(_stream);
                }
                return _image;
            }
        }

        /// <summary>
        /// The finalizer disposes the image and stream when Dispose was never called.
        /// </summary>
        ~MemoryStreamImageHolder()
        {
            doDispose();
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Implemented explicitly, so it is reached only through an IDisposable reference or a
        /// using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            doDispose();
        }

        /// <summary>
        /// Each field is cleared before its object is disposed, so a second call finds null and
        /// does nothing.
        /// </summary>
        void doDispose()
        {
            if (!_noDispose)
            {
                if (_image != null)
                {
                    Image image = _image;
                    _image = null;

                    image.Dispose();
                }

                if (_stream != null)
                {
                    MemoryStream stream = _stream;
                    _stream = null;

                    stream.Dispose();
                }
            }
        }

        #endregion
    }
}
