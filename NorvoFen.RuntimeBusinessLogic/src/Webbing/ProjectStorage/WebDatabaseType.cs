/*
 * Database engines a web project can be stored in, each with the product name as its description.
 * SqlServer is 0.
 */
using Ralvenor.VoyagerLibrary.Tools;

using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

public enum WebDatabaseType
{
	[Description( "Microsoft SQL Server" )]
	SqlServer, // 0

	[Description( "Microsoft SQL Server CE" )]
	SqlCe,

	[Description( "Microsoft Access" )]
	Jet,

	[Description( "VistaDB" )]
	VistaDB
}
