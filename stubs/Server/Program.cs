// Stand-in for the app's catalogue file server and for the image-prediction service, on a
// loopback port. Settings: --urls, --files (the served folder) and --tags (the reference images).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var files = builder.Configuration["files"] ?? Path.Combine(here, "files");
            var tags = builder.Configuration["tags"] ?? Path.Combine(here, "tags");

            var app = builder.Build();
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Path.GetFullPath(files)),
                ServeUnknownFileTypes = true,
            });
            // Unlike Custom Vision, which checks the Prediction-Key header and uses the named
            // project's model, this stub ignores headers and the project segment.
            app.MapPost("/customvision/v2.0/Prediction/{project}/image", async (HttpRequest request) =>
            {
                using var body = new MemoryStream();
                await request.Body.CopyToAsync(body);
                return Results.Json(new { predictions = Prediction.Predict(body.ToArray(), tags) });
            });
            return app;
        }
    }
}
