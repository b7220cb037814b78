global using UserAuth.Authentication;
global using UserAuth.Users;

global using Ldap;

global using System.Security.Claims;

global using System.Text.Encodings.Web;

global using Microsoft.AspNetCore.Authentication;
global using Microsoft.Extensions.Logging;
global using Microsoft.Extensions.Options;
