/*
 * Carries an error message and a RetornoPadrao, both created non-null by the constructor.
 */
using MidaZa.Domain.Models;

namespace Client.ViewModels;

public class ErrorViewModel
{
    public ErrorViewModel()
    {
        RetornoPadrao = new();
        Message = string.Empty;
    }

    public string Message { get; set; }
    public RetornoPadrao RetornoPadrao { get; set; }
}
