/*
 * Model binder that reads the raw request body, turns a "serie" property into an integer, and then
 * deserializes the result into T. An empty body returns without setting a result, while any
 * deserialization error is logged together with the raw body and reported as a failed binding.
 */
using Client.Common.Helpers;
using Client.Extensions;
using Client.Tools.Extensions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Text.Json;

namespace Client.Infrastructure;

public class JsonBodyBinder<T> : IModelBinder
    where T : class
{
    private readonly ILogger<T> _logger;

    public async Task BindModelAsync(ModelBindingContext bindingContext)
    {
        ArgumentNullException.ThrowIfNull(bindingContext, nameof(bindingContext));

        var request = bindingContext.ActionContext.HttpContext.Request;

        // Para permitir o reuso do stream
        request.EnableBuffering();
        // Buffering plus rewinding to zero lets the body be read here even if something earlier
        // already consumed it.
        request.Body.Position = 0;

        var reader = new StreamReader(request.Body);
        string json = await reader.ReadToEndAsync() ?? string.Empty;

        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        try
        {
            var jsonObject = JsonSerializerHelper.Deserialize<Dictionary<string, object>>(json);
            // Convert "serie" from string to int if necessary
            if (jsonObject.TryGetValue("serie", out var serieValue) && serieValue != null)
            {
                // A value that does not parse leaves serieInt at 0, so "3" becomes 3 but "A1"
                // becomes 0.
                int.TryParse(serieValue.ToString(), out int serieInt);
                jsonObject["serie"] = serieInt;
            }
            // Serialize back to string for deserialization
            var modifiedJson = JsonSerializerHelper.Serialize(jsonObject);

            // Going back to text and parsing again lets T receive the integer series instead of
            // the original string.
            var deserialized = JsonSerializer.Deserialize<T>(modifiedJson, new JsonSerializerOptions().Default());

            bindingContext.Result = ModelBindingResult.Success(deserialized);
        }
        catch (Exception ex)
        {

            _logger.LogAsError(ex, "Erro no Deserialize " + json, nameof(BindModelAsync));
            bindingContext.Result = ModelBindingResult.Failed();
            return;
        }
    }

    public JsonBodyBinder(ILogger<T> logger)
    {
        _logger = logger;
        _logger.InitializeContextId();
    }
}
