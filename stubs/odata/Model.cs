// Stand-in for the OData "API Server" that 001_ODataClient talks to (that server can't be had here):
// the model and its in-memory data, two related entity sets, Customers and Orders.
using System.ComponentModel.DataAnnotations;

namespace ODataStub;

public interface IKeyed
{
    int Id { get; set; }
}

public class Customer : IKeyed
{
    public int Id { get; set; }
    [ConcurrencyCheck] public string Name { get; set; }
    [ConcurrencyCheck] public decimal Balance { get; set; }
    [ConcurrencyCheck] public DateTimeOffset Since { get; set; }
    public IList<Order> Orders { get { lock (Store.Lock) return Store.Orders.Where(o => o.CustomerId == Id).ToList(); } }
}

public class Order : IKeyed
{
    public int Id { get; set; }
    [ConcurrencyCheck] public int CustomerId { get; set; }
    [ConcurrencyCheck] public string Item { get; set; }
    [ConcurrencyCheck] public double Quantity { get; set; }
    [ConcurrencyCheck] public DateTimeOffset OrderedAt { get; set; }
    public Customer Customer { get { lock (Store.Lock) return Store.Customers.FirstOrDefault(c => c.Id == CustomerId); } set { } }
}

public static class Store
{
    public static readonly object Lock = new object();

    public static readonly List<Customer> Customers = new List<Customer>
    {
        new Customer { Id = 1, Name = "Alfa Trading", Balance = 1200.50m, Since = new DateTimeOffset(2015, 3, 1, 9, 0, 0, TimeSpan.Zero) },
        new Customer { Id = 2, Name = "Berg Tools", Balance = 0m, Since = new DateTimeOffset(2017, 11, 20, 14, 30, 0, TimeSpan.Zero) },
        new Customer { Id = 3, Name = "Corvo Foods", Balance = 87.25m, Since = new DateTimeOffset(2018, 1, 5, 8, 15, 0, TimeSpan.Zero) },
    };

    public static readonly List<Order> Orders = new List<Order>
    {
        new Order { Id = 1, CustomerId = 1, Item = "Bolts", Quantity = 500, OrderedAt = new DateTimeOffset(2018, 2, 1, 10, 0, 0, TimeSpan.Zero) },
        new Order { Id = 2, CustomerId = 1, Item = "Nuts", Quantity = 250.5, OrderedAt = new DateTimeOffset(2018, 2, 3, 11, 0, 0, TimeSpan.Zero) },
        new Order { Id = 3, CustomerId = 2, Item = "Hammer", Quantity = 2, OrderedAt = new DateTimeOffset(2018, 3, 12, 16, 45, 0, TimeSpan.Zero) },
        new Order { Id = 4, CustomerId = 3, Item = "Flour", Quantity = 12.75, OrderedAt = new DateTimeOffset(2018, 4, 2, 7, 30, 0, TimeSpan.Zero) },
    };
}
