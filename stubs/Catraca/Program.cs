// Stand-in for the turnstile controller, a network device that is not here. It listens on the
// prefix given as its argument (e.g. http://127.0.0.1:8080/) and answers the program's release
// command: POST /liberacaoGiro?libera=1|2|3.
using System.Net;

var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Catraca ouvindo em {prefix}");

while (true)
{
    var context = await listener.GetContextAsync();
    var request = context.Request;
    var libera = request.QueryString["libera"];
    var passagem = libera switch
    {
        "1" => "Ambos",
        "2" => "Entrada",
        "3" => "Saída",
        _ => null
    };

    if (request.HttpMethod != "POST" || request.Url!.AbsolutePath != "/liberacaoGiro")
        context.Response.StatusCode = 404;
    else if (passagem == null)
        context.Response.StatusCode = 400;
    else
    {
        Console.WriteLine($"Liberado: {passagem} (libera={libera})");
        context.Response.StatusCode = 200;
    }
    Console.WriteLine($"{request.HttpMethod} {request.Url!.PathAndQuery} -> {context.Response.StatusCode}");
    context.Response.Close();
}
