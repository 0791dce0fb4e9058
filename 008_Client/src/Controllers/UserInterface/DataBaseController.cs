/*
 * Guides the user through preparing the client database. The GET action shows an empty
 * DataBaseViewModel, and the POST action validates it and forwards its values to the progress
 * action. That action stores the connection settings through IDataBaseService. It then branches on
 * whether the database exists and whether ILoginService finds login data: reuse the database,
 * rename a non-SQL Server one that has no login data and create a new one, or refuse an SQL Server
 * one in that state. Progress and error text reach the client through IDataBaseService, and every
 * branch ends in a redirect.
 */
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Hubs;
using Client.Interfaces;
using Client.Models.Middlewares;
using Client.Tools.ApplicationSettings.Models;
using Client.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Client.Controllers.UserInterface;

[AllowDuringConfiguration]
[Controller, Authorize]
public class DataBaseController : Controller
{
    private readonly IDataBaseService _dataBaseService;
    private readonly ILogger<DataBaseController> _logger;
    private readonly ILoginService _loginService;

    [HttpGet, Route("database")]
    public ActionResult Configuration() 
    { 
        var model = new DataBaseViewModel();
        return View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken, Route("configure-database")]
    public ActionResult ConfigureDataBase(DataBaseViewModel dataBaseViewModel)
    {
        // An invalid form is rendered again with the view named DataBase, keeping the posted
        // values and the validation errors.
        if (!ModelState.IsValid) return View("DataBase", dataBaseViewModel);
        
        // The model goes as route values, so its properties reach the progress action as
        // query-string values. MVC drops the Async suffix from action names by default, which is
        // why DataBaseProgress names DataBaseProgressAsync.
        return RedirectToAction("DataBaseProgress", "DataBase", dataBaseViewModel); 
    }
    
    public DataBaseController(
        IHubContext<DataBaseProgressHub> dataBaseProgressHub,
        IServiceScopeFactory serviceScopeFactory,
        ILogger<DataBaseController> logger,
        IHttpClientEvo httpClientEvo,
        IDataBaseService dataBaseService,
        ILoginService loginService) 
    {
        _logger = logger;
        _logger.InitializeContextId();
        _dataBaseService = dataBaseService;
        _loginService = loginService;
    }
    
    public async Task<ActionResult> DataBaseProgressAsync(DataBaseViewModel dataBaseViewModel)
    {
        try
        {
            // The returned model replaces the argument, so every later step uses what
            // SetLoginModelDBTempData built from the posted values and TempData.
            dataBaseViewModel = _dataBaseService.SetLoginModelDBTempData(dataBaseViewModel, TempData);

            await _dataBaseService.ConfigureDataBaseConnectionSettingsAsync(dataBaseViewModel);
            var dbExists = await _dataBaseService.CheckIfDataBaseExistsAsync();
            // True means login data already exists for the database.
            var hasLoginData = await _loginService.HasLoginDataAsync(dbExists);

            // An existing SQL Server database without login data is refused: the user gets an
            // error and goes back to the database page, and nothing is created.
            if (dbExists && !hasLoginData && dataBaseViewModel.DBType == DataBaseType.SqlServer)
            {
                await _dataBaseService.SendErrorMessageToClientAsync("O banco de dados SQL Server encontrado, possui dados inconsistentes. Favor realizar a remoção do mesmo. Após, tente novamente.");
                return RedirectToAction(nameof(Configuration), "DataBase");
            }
            
            // For any other database type in the same state, the file is renamed and dbExists is
            // cleared, so the creation path below builds a fresh database.
            if (dbExists && !hasLoginData)
            {
                _dataBaseService.RenameSqliteDbNoAuth();
                dbExists = false;
            }
            
            //Banco já existe e é primeira vez de login
            if (dbExists)
            {
                await _dataBaseService.SendMessageToClientAsync("Recuperando a conexão com o banco de dados existente. Aguarde...");
                await _dataBaseService.DataBaseManagementAsync();
                // Login is started only on this reuse path; the creation path below redirects
                // without calling StartAsync.
                await _loginService.StartAsync(_dataBaseService.GetLoginInfo(dataBaseViewModel), HttpContext, false); //Salva os dados de login
                
                await _dataBaseService.SendMessageToClientAsync("Redirecionando...");
                return RedirectToAction(actionName: "Configure", controllerName: "Configuration");
            }

            //Cria o SQLite
            await _dataBaseService.DataBaseManagementAsync();

            // The client configuration is saved only after DataBaseManagementAsync has run for the
            // new database.
            await _dataBaseService.SaveClientConfigurationAsync(dataBaseViewModel);

            if (!_dataBaseService.HasErrors())
            {
                await _dataBaseService.SendMessageToClientAsync("Redirecionando...");
                return RedirectToAction(actionName: "Configure", controllerName: "Configuration");
            }

            // When errors were recorded, the user is told to check the log, and the method falls
            // through to the login redirect at the end.
            await _dataBaseService.SendErrorMessageToClientAsync("Ocorreu um erro na aplicação. Verifique o log.");
        }
        catch (Exception ex)
        {
            // Any exception from the steps above is reported to the client and logged, and it also
            // ends at the login redirect.
            var exMessage = "Erro ao tentar criar/atualizar o banco de dados.";
            await _dataBaseService.SendErrorMessageToClientAsync(exMessage);
            _logger.LogAsError(ex, exMessage);
        }

        return RedirectToAction(controllerName: "Login", actionName: "Index");
    }
}
