/*
 * SignalR hub whose SendMessageAsync ignores its argument and broadcasts a tick-stamped fixed text
 * to all clients as ReceiveMessage.
 */
using Microsoft.AspNetCore.SignalR;

using System;
using System.Threading.Tasks;

namespace Client.Hubs;

public class InitializationHub : Hub
{
    public async Task SendMessageAsync(string anyObject)
    {
        string strValue = $"{DateTime.Now.Ticks} - Mensagem de teste";
        await Clients.All.SendAsync("ReceiveMessage", strValue);
    }
}
