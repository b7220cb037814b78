/*
 * Serves a file as an MVC download and then closes its stream and deletes the source file once the
 * response has been written.
 */
using Microsoft.AspNetCore.Mvc;
using System.IO;
using System.Threading.Tasks;

namespace MgmtService.Controllers
{
    public class SelfDeletingFileStream : FileStreamResult
    {
        private readonly string filepath;
        public SelfDeletingFileStream(string sourcePath, Stream stream, string contentType, string downloadName) : base(stream, contentType)
        {
            this.filepath = sourcePath;
            FileDownloadName = downloadName;
        }

        public async override Task ExecuteResultAsync(ActionContext context)
        {
            await base.ExecuteResultAsync(context);
            // The stream is closed before the delete so the file is no longer held open. If the
            // base call throws, neither step runs and the file stays.
            this.FileStream.Close();
            System.IO.File.Delete(filepath);
        }

        public override void ExecuteResult(ActionContext context)
        {
            base.ExecuteResult(context);
            this.FileStream.Close();
            System.IO.File.Delete(filepath);
        }
    }
}
