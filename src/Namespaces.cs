// Namespaces the game's files import that hold nothing the game still uses.
namespace CisSDK { }
namespace SMS.Game { }
namespace EventData { }
namespace WebEntitySpace { }
namespace Dalrivio.Event { }
namespace DefaultNamespace { }
namespace GameDefine.Arrange { }
