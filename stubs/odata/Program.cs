// Stand-in for the OData "API Server" that 001_ODataClient talks to; that server can't be had here.
// An OData v4 service over the in-memory Customers and Orders of Model.cs, at /api.rsc/; the OData work
// (service document, $metadata, query options, $count, ETags, $batch, error bodies) is the package's.
// Start: dotnet ODataStub.dll --urls http://127.0.0.1:PORT
// Feeds come in pages of 2 rows with @odata.nextLink, so paging is met with this small data.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData;
using Microsoft.AspNetCore.OData.Abstracts;
using Microsoft.AspNetCore.OData.Batch;
using Microsoft.AspNetCore.OData.Deltas;
using Microsoft.AspNetCore.OData.Edm;
using Microsoft.AspNetCore.OData.Extensions;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Results;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using Microsoft.OData.ModelBuilder;
using Microsoft.OData.UriParser;
using ODataStub;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var model = new ODataConventionModelBuilder { Namespace = "ODataStub" };
model.EntitySet<Customer>("Customers");
model.EntitySet<Order>("Orders");
model.EntityType<Order>().HasRequired(o => o.Customer, (o, c) => o.CustomerId == c.Id);
builder.Services.AddControllers().AddOData(options => options
    .EnableQueryFeatures()
    .AddRouteComponents("api.rsc", model.GetEdmModel(), new DefaultODataBatchHandler()));

var app = builder.Build();
app.UseODataBatching();
// Older clients send MERGE, and methods their stack can't send, as POST with x-http-method.
app.Use((context, next) =>
{
    string method = context.Request.Headers["x-http-method"];
    if (HttpMethods.IsPost(context.Request.Method) && !string.IsNullOrEmpty(method))
        context.Request.Method = method.Equals("MERGE", StringComparison.OrdinalIgnoreCase) ? "PATCH" : method.ToUpperInvariant();
    // A single key may come named, Customers(Id=4); the routes take it as Customers(4).
    context.Request.Path = System.Text.RegularExpressions.Regex.Replace(context.Request.Path.Value ?? "", @"\(\w+=([^,=()]+)\)", "($1)");
    return next();
});
app.UseRouting();
app.MapControllers();
app.Run();

public class CustomersController : SetController<Customer> { public CustomersController() : base(Store.Customers) { } }

public class OrdersController : SetController<Order> { public OrdersController() : base(Store.Orders) { } }

// Reads, inserts, updates and deletes one in-memory entity set; If-Match is held against the row's ETag.
[ETagActionFilter]
public abstract class SetController<T> : ODataController where T : class, IKeyed
{
    private readonly List<T> rows;

    protected SetController(List<T> rows) { this.rows = rows; }

    private List<T> Snapshot() { lock (Store.Lock) return rows.ToList(); }

    [EnableQuery(PageSize = 2)]
    public IQueryable<T> Get() => Snapshot().AsQueryable();

    [EnableQuery]
    public SingleResult<T> Get(int key) => SingleResult.Create(Snapshot().Where(r => r.Id == key).AsQueryable());

    public IActionResult Post([FromBody] T entity)
    {
        if (entity == null || !ModelState.IsValid)
            return BadRequest(new Microsoft.OData.ODataError { Code = "400", Message = ModelState.Values.SelectMany(v => v.Errors)
                .Select(e => e.Exception?.Message ?? e.ErrorMessage).FirstOrDefault() ?? "The request body holds no entity." });
        lock (Store.Lock)
        {
            if (entity.Id == 0)
                entity.Id = rows.Count == 0 ? 1 : rows.Max(r => r.Id) + 1;
            else if (rows.Any(r => r.Id == entity.Id))
                return Conflict(new Microsoft.OData.ODataError { Code = "409", Message = "An entity with the key " + entity.Id + " already exists." });
            rows.Add(entity);
        }
        // The package puts ETag headers only on plain object results; Created gets its own here.
        var concurrency = Request.GetModel().GetConcurrencyProperties(Request.ODataFeature().Path.NavigationSource()).OrderBy(p => p.Name);
        Response.Headers.ETag = Request.CreateETag(concurrency.ToDictionary(p => p.Name, p => typeof(T).GetProperty(p.Name).GetValue(entity)), null).ToString();
        return Created(entity);
    }

    public IActionResult Patch(int key, Delta<T> delta, ODataQueryOptions<T> options) => Change(key, options, row => delta.Patch(row));

    public IActionResult Put(int key, [FromBody] T entity, ODataQueryOptions<T> options) => Change(key, options, row => { entity.Id = key; rows[rows.IndexOf(row)] = entity; });

    public IActionResult Delete(int key, ODataQueryOptions<T> options) => Change(key, options, row => rows.Remove(row));

    private IActionResult Change(int key, ODataQueryOptions<T> options, Action<T> change)
    {
        lock (Store.Lock)
        {
            T row = rows.FirstOrDefault(r => r.Id == key);
            if (row == null)
                return NotFound(new Microsoft.OData.ODataError { Code = "404", Message = "No entity with the key " + key + "." });
            if (options.IfMatch != null && !options.IfMatch.ApplyTo(new[] { row }.AsQueryable()).Cast<T>().Any())
                return StatusCode(412, new Microsoft.OData.ODataError { Code = "412", Message = "The entity has changed: its ETag does not match If-Match." });
            change(row);
        }
        return NoContent();
    }
}
