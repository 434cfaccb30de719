// Example site: does the CMS host's part for the add-on, with the stand-ins in stubs/.
using EPiServer.Cms;
using EPiServer.ServiceLocation;
using Talvoria.Optimizely.CMS;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.Services.AddTalvoria(builder.Configuration);
builder.Services.AddCmsStandIn();

var app = builder.Build();
ServiceLocator.Current = app.Services;
app.MapControllers();
app.MapCmsShell();
WebApiConfig.Register(app);
app.Run();
