// Stands in for the Misalio web API (https://store.example) that MisalioApi calls: quotes and demand levels are
// computed from books.json; users, sessions, profiles, push ids, bonus codes and orders live in memory.
// Errors answer {"error":{"message":...}} with a 4xx status. Start: dotnet run --project stubs/MisalioServer --urls http://127.0.0.1:5080
using System.Net;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
var port = new Uri((builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';')[0]).Port;
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
var app = builder.Build();

var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "books.json")),
    new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower })!;
var wire = new JsonSerializerOptions();
var users = new List<User>();
var sessions = new Dictionary<string, User>();
var orders = new List<Order>();
var lastUserId = 0;

IResult Ok(object result) => Results.Json(new { result }, wire);
IResult Fail(int status, string message) => Results.Json(new { error = new { message } }, wire, statusCode: status);

Book? FindBook(string isbn) => data.Books.FirstOrDefault(it =>
    string.Equals(it.Isbn13, isbn, StringComparison.OrdinalIgnoreCase) || string.Equals(it.Isbn10, isbn, StringComparison.OrdinalIgnoreCase));

double Price(Book book, string condition, int level) =>
    level < book.Levels.Count ? Math.Round(book.Prices[condition] * book.Levels[level].Rate, 2) : 0;

(double price, int count) Quote(Book book, int count, string condition)
{
    double price = 0;
    var taken = 0;
    for (var level = 0; level < book.Levels.Count && taken < count; level++)
    {
        var take = Math.Min(count - taken, book.Levels[level].Buys);
        price += take * Price(book, condition, level);
        taken += take;
    }
    return (Math.Round(price, 2), taken);
}

Dictionary<string, object> Describe(HttpRequest request, Book book) => new()
{
    ["edition_price_multiplier"] = new { teacher = book.EditionMultiplier.Teacher, international = book.EditionMultiplier.International },
    ["image"] = $"{request.Scheme}://{request.Host}{book.Image}",
    ["title"] = book.Title,
    ["isbn13"] = book.Isbn13,
    ["isbn10"] = book.Isbn10,
};

IResult Expired() => Fail(401, "Session expired, please sign in again");

IResult WithUser(HttpRequest request, Func<User, IResult> answer)
{
    lock (users)
    {
        var user = sessions.GetValueOrDefault(request.Headers.Authorization.ToString().Replace("Bearer ", ""));
        return user == null ? Expired() : answer(user);
    }
}

string SignIn(User user)
{
    var token = Guid.NewGuid().ToString("N");
    sessions[token] = user;
    return token;
}

BonusCode? FindBonus(string? code) =>
    data.BonusCodes.FirstOrDefault(it => string.Equals(it.Code, code, StringComparison.OrdinalIgnoreCase));

app.MapGet("/api/ping", () => Ok(true));

app.MapGet("/api/order/min-total", () => Ok(data.MinTotal));

app.MapGet("/api/book/info", (HttpRequest request, string isbn, int level) =>
{
    var book = FindBook(isbn);
    if (book == null)
        return Fail(404, "Book not found");
    var result = Describe(request, book);
    result["max_quantity"] = level < book.Levels.Count ? book.Levels[level].Buys : 0;
    result["price_next_level"] = Price(book, "Good", level + 1);
    result["text"] = new { Average = Price(book, "Acceptable", level), Good = Price(book, "Good", level), New = Price(book, "New", level) };
    return Ok(result);
});

app.MapGet("/api/book/price", (HttpRequest request, string isbn, int count, string condition) =>
{
    var book = FindBook(isbn);
    if (book == null)
        return Fail(404, "Book not found");
    var result = Describe(request, book);
    (result["price"], result["items_count"]) = Quote(book, count, condition);
    return Ok(result);
});

app.MapGet("/covers/{isbn13}.png", (string isbn13) =>
    FindBook(isbn13) == null ? Fail(404, "Book not found") : Results.File(Path.Combine(AppContext.BaseDirectory, "cover.png"), "image/png"));

app.MapPost("/api/user/register", (Credentials body) =>
{
    lock (users)
    {
        if (string.IsNullOrWhiteSpace(body.Email) || string.IsNullOrEmpty(body.Password))
            return Fail(400, "Email and password are required");
        if (users.Any(it => string.Equals(it.Email, body.Email, StringComparison.OrdinalIgnoreCase)))
            return Fail(409, "This email is already registered");
        var user = new User { Id = (++lastUserId).ToString(), Email = body.Email, Password = body.Password, MarketRef = body.Market_ref };
        users.Add(user);
        return Ok(new { userId = user.Id });
    }
});

app.MapPost("/api/user/login", (Credentials body) =>
{
    lock (users)
    {
        var user = users.FirstOrDefault(it => string.Equals(it.Email, body.Email, StringComparison.OrdinalIgnoreCase) && it.Password == body.Password);
        return user == null ? Fail(401, "Wrong email or password") : Ok(new { userId = user.Id, token = SignIn(user) });
    }
});

app.MapPost("/api/user/oauth", (OAuth body, string? market_ref) =>
{
    lock (users)
    {
        if (string.IsNullOrEmpty(body.Provider) || string.IsNullOrEmpty(body.SocialId))
            return Fail(400, "Sign in was not completed");
        var social = body.Provider + ":" + body.SocialId;
        var user = users.FirstOrDefault(it => it.Socials.Contains(social))
            ?? users.FirstOrDefault(it => body.Email != null && string.Equals(it.Email, body.Email, StringComparison.OrdinalIgnoreCase));
        if (user == null)
        {
            user = new User { Id = (++lastUserId).ToString(), Email = body.Email, MarketRef = market_ref };
            users.Add(user);
        }
        user.Socials.Add(social);
        user.FirstName ??= body.Given_name;
        user.LastName ??= body.Family_name;
        return Ok(new { userId = user.Id, token = SignIn(user) });
    }
});

app.MapGet("/api/user/token/login", (string user, string token, string _destination) =>
{
    lock (users)
        return sessions.TryGetValue(token, out var owner) && owner.Id == user ? Results.Redirect(_destination) : Expired();
});

// the PayPal page the app opens from meta.paypalIdentityUrl; it comes back to /paypal/process/identity
app.MapGet("/paypal/identity", (string user) => Results.Content(
    $"<form action=\"/paypal/process/identity\"><input type=\"hidden\" name=\"user\" value=\"{WebUtility.HtmlEncode(user)}\"><input name=\"email\"><button>Connect PayPal</button></form>", "text/html"));

app.MapGet("/paypal/process/identity", (string user, string email) =>
{
    lock (users)
    {
        var owner = users.FirstOrDefault(it => it.Id == user);
        if (owner == null)
            return Fail(404, "User not found");
        owner.PaypalEmail = email;
        return Results.Content("<p>PayPal account connected</p>", "text/html");
    }
});

app.MapGet("/api/user/validate", (HttpRequest request) => WithUser(request, user =>
{
    var profile = new[] { user.Email, user.FirstName, user.LastName, user.Phone, user.Address1, user.City, user.State, user.Zip };
    return Ok(new
    {
        payload = new
        {
            incomplete = profile.Any(string.IsNullOrEmpty),
            data = new
            {
                email = user.Email, firstName = user.FirstName, lastName = user.LastName, phone = user.Phone,
                address1 = user.Address1, address2 = user.Address2, city = user.City, state = user.State, zip = user.Zip,
                paypalEmailConfirmed = user.PaypalEmail != null, paypalEmail = user.PaypalEmail,
            },
            meta = new { paypalIdentityUrl = $"{request.Scheme}://{request.Host}/paypal/identity?user={user.Id}" },
        },
    });
}));

app.MapPost("/api/user/update", (HttpRequest request, Profile body) => WithUser(request, user =>
{
    if (users.Any(it => it != user && string.Equals(it.Email, body.Email, StringComparison.OrdinalIgnoreCase)))
        return Fail(409, "This email is already registered");
    (user.Email, user.FirstName, user.LastName, user.Phone) = (body.Email, body.FirstName, body.LastName, body.Phone);
    (user.Address1, user.Address2, user.City, user.State, user.Zip) = (body.Address1, body.Address2, body.City, body.State, body.Zip);
    return Ok(true);
}));

app.MapPost("/api/user/push-id", (HttpRequest request, PushId body) => WithUser(request, user =>
{
    user.PushIds.Add(body);
    return Ok(true);
}));

app.MapPost("/api/user/delete", (HttpRequest request) => WithUser(request, user =>
{
    users.Remove(user);
    foreach (var token in sessions.Where(it => it.Value == user).Select(it => it.Key).ToList())
        sessions.Remove(token);
    return Ok(true);
}));

app.MapPost("/api/bonus/apply", (HttpRequest request, BonusApply body) => WithUser(request, user =>
{
    var bonus = FindBonus(body.Code);
    if (bonus == null)
        return Fail(400, "Bonus code is not valid");
    user.BonusCode = bonus.Code;
    return Ok(new { code = bonus.Code, description = bonus.Description, percent = bonus.Percent });
}));

app.MapPost("/api/order/sell", (HttpRequest request, SellRequest body) => WithUser(request, user =>
{
    var bonus = FindBonus(body.Bonus_code);
    if (body.Bonus_code != null && bonus == null)
        return Fail(400, "Bonus code is not valid");
    double total = 0;
    foreach (var item in body.Items)
    {
        var book = FindBook(item.Isbn13);
        if (book == null)
            return Fail(404, "Book not found");
        var multiplier = item.Edition switch
        {
            "InternationalEdition" => book.EditionMultiplier.International,
            "InstructorEdition" => book.EditionMultiplier.Teacher,
            _ => 1,
        };
        total += Quote(book, item.Quantity, item.Condition).price * multiplier;
    }
    total = Math.Round(total * (1 + (bonus?.Percent ?? 0) / 100), 2);
    if (total < data.MinTotal)
        return Fail(400, $"Please note min total price is ${data.MinTotal:0.00}");
    var order = new Order(orders.Count + 1, user.Id, body, total);
    orders.Add(order);
    user.BonusCode = null;
    return Ok(new { order_id = order.Id, total });
}));

app.Run();

record Data(double MinTotal, List<BonusCode> BonusCodes, List<Book> Books);
record BonusCode(string Code, double Percent, string Description);
record Book(string Isbn13, string Isbn10, string Title, string Image, Dictionary<string, double> Prices, EditionMultiplier EditionMultiplier, List<Level> Levels);
record EditionMultiplier(double Teacher, double International);
record Level(int Buys, double Rate);

record Credentials(string? Email, string? Password, string? Market_ref);
record OAuth(string? SocialId, string? Email, string? Provider, string? Family_name, string? Given_name);
record Profile(string? Email, string? FirstName, string? LastName, string? Address1, string? Address2, string? City, string? State, string? Zip, string? Phone);
record PushId(string Token, int Type);
record BonusApply(string Code);
record SellItem(string Isbn13, int Quantity, string Condition, string Edition);
record SellRequest(List<SellItem> Items, string Payment, string? Bonus_code);
record Order(int Id, string UserId, SellRequest Request, double Total);

class User
{
    public string Id = "";
    public string? Email, Password, MarketRef, FirstName, LastName, Phone, Address1, Address2, City, State, Zip, PaypalEmail, BonusCode;
    public HashSet<string> Socials = new();
    public HashSet<PushId> PushIds = new();
}
