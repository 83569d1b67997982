// Namespaces that files of this part import but that hold no type any more; declared so those
// imports resolve.
namespace KioskClientService.API.Data { }
namespace KioskClientService.API.Extensions { }
namespace KioskClientService.API.Filters { }
namespace KioskClientService.API.Utils { }
namespace KioskClientService.API.Infrastructure.Repository.Sql.Oltp { }
namespace KioskClientService.API.App.ComponentModel { }
namespace KioskClientService.API.Models.During { }
namespace KioskClientService.API.Models.EstimateAccrualModels { }
namespace KioskClientService.API.Models.IO { }
namespace KioskClientService.API.Models.Inventory.API { }
namespace KioskClientService.API.Models.PricingModels { }
namespace KioskClientService.API.Models.RequestHeadersModels { }
namespace KioskClientService.API.Services.App.Extensions { }
namespace KioskClientService.API.Services.Campaign { }
namespace KioskClientService.API.Services.Database { }
namespace KioskClientService.API.Services.Logging { }
namespace KioskClientService.API.Services.PlayerUI { }
