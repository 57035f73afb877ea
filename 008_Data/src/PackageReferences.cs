global using System.Data.Common;
global using Evmedex.Data.Modelling;
global using Kdbndp;
