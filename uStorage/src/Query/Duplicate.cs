/*
 * Wraps a list of picture files so that it can be used as an IDuplicateObject.
 */
using uStorage.Data;
using uCoreServices.Interfaces;
using uStorage;

namespace uStorage.Query
{
    public struct Duplicate : IDuplicateObject
    {
        public List<PictureFile> PictureFiles { get; }

        public Duplicate(List<PictureFile> _pictureFiles)
        {
            this.PictureFiles = _pictureFiles;
        }

        /// <summary>
        /// Builds a new list on each call, so changes to the result leave PictureFiles untouched.
        /// </summary>
        public List<IPictureFile> GetFiles()
        {
            return this.PictureFiles.Cast<IPictureFile>().ToList();
        }
    }
}
