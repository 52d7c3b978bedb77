/*
 * Runs a one-time update of the local formulacion SQL Server database when the form loads, then
 * closes the form, which ends the application. The steps run in a fixed order on one connection
 * and one reused command. If the instance is set to Windows-only login, it switches the mode,
 * enables sa and sets its password. It then restores an update backup as Formutmp, copies article
 * data from it into formulacion in two passes, adjusts two pharmaceutical-form values, drops
 * Formutmp and restarts the service if the mode changed. Connection and login-stage errors abort
 * the run; later failures are reported and recorded in a shared flag.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using ActualizaFM.My;
using Microsoft.VisualBasic;

namespace ActualizaFM
{
/// <summary>
/// The form has no controls; it only hosts the update's message boxes and its own lifetime.
/// </summary>
[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
public class Form1 : Form
{
private System.ComponentModel.IContainer components;

[System.Diagnostics.DebuggerNonUserCode()]
public Form1()
{
Load += new EventHandler(Form1_Load);
FormClosed += new FormClosedEventHandler(Form1_FormClosed);
InitializeComponent();
}

[System.Diagnostics.DebuggerNonUserCode()]
protected override void Dispose(bool disposing)
{
// components stays null because InitializeComponent creates none, so in practice only the base
// disposal runs; the finally makes sure it runs even if the first disposal throws.
try
{
if (disposing && components != null)
{
components.Dispose();
}
}
finally
{
base.Dispose(disposing);
}
}

[System.Diagnostics.DebuggerStepThrough()]
private void InitializeComponent()
{
SuspendLayout();
AutoScaleDimensions = new SizeF(6F, 13F);
AutoScaleMode = AutoScaleMode.Font;
ClientSize = new Size(342, 99);
Name = "Form1";
Text = "Form1";
ResumeLayout(false);
}

private void Form1_Load(object sender, EventArgs e)
{
SqlConnection conexion = new SqlConnection();
conexion.ConnectionString = MySettings.Default.ConectionString;
try
{
// If Open fails, nothing has been changed yet: the user is warned, the form closes and the update
// is skipped.
conexion.Open();
}
catch (Exception)
{
Microsoft.VisualBasic.Interaction.MsgBox("Asegurese de terner instalado y funcionando correctamente el programa de Formulación Magistral del DALREVEL. El proceso no será realizado.", Microsoft.VisualBasic.MsgBoxStyle.OkOnly | Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Actualización Formulación");

// Close does not stop this handler, so the return after it is required.
Close();
return;
}
string resultado = null;
// The placeholder text is replaced before every execution; each step below overwrites CommandText
// on the same command and open connection.
SqlCommand comando = new SqlCommand(" ", conexion);
// cambio decides whether the service restart at the end runs; fallo collects failures from the
// later steps so the success message can be suppressed.
bool cambio = false;
bool fallo = false;
try
{
// Only the exact string "1" triggers the switch; a missing value yields "Nolocalizado", and any
// other value leaves the login setup untouched.
resultado = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL.1\MSSQLServer", "LoginMode", "Nolocalizado"));
if (resultado == "1")
{
// In SQL Server, LoginMode 1 allows Windows authentication only and 2 also allows SQL logins such
// as sa; passing an int stores it as a DWORD.
My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL.1\MSSQLServer", "LoginMode", 2);
cambio = true;
comando.CommandText = "ALTER LOGIN sa ENABLE";
comando.ExecuteNonQuery();
// ALTER LOGIN takes no variables: the password from the ClaveSa setting goes as a parameter and the
// server quotes it into the statement.
comando.CommandText = "declare @sentencia nvarchar(max) = N'ALTER LOGIN sa WITH PASSWORD = N''' + REPLACE(@clave, N'''', N'''''') + N''''\r\n" +
"exec (@sentencia)";
comando.Parameters.AddWithValue("@clave", MySettings.Default.ClaveSa);
comando.ExecuteNonQuery();
// The parameter is removed so that later batches sent on the reused command do not carry it.
comando.Parameters.Clear();
}
}
catch (Exception pru)
{
// Any error from the registry or the login statements ends the whole run before the restore.
Microsoft.VisualBasic.Interaction.MsgBox("Error al acceder a la instancia SQL    " + pru.Message, Microsoft.VisualBasic.MsgBoxStyle.OkOnly | Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Actualización Formulación");
conexion.Close();
Close();
return;
}
// The message box is modal, so the restore does not start until the user dismisses it.
Microsoft.VisualBasic.Interaction.MsgBox("Asegurese de tener cerrado el programa de Formulación. El proceso tardará un momento, al terminar será informado", Microsoft.VisualBasic.MsgBoxStyle.Information, "Actualización Formulación");
try
{
// REPLACE overwrites an existing Formutmp, and MOVE puts its data and log files next to the backup
// file. If the restore fails, the error is recorded and the later steps still run.
comando.CommandText = @"RESTORE DATABASE [Formutmp] FROM  DISK = N'C:\10rbksbk486wd\FMactuart.bak' WITH  FILE = 1,  MOVE N'Formutmp' TO N'C:\10rbksbk486wd\Formutmp.mdf',  MOVE N'Formutmp_log' TO N'C:\10rbksbk486wd\Formutmp_log.ldf',  NOUNLOAD,  REPLACE,  STATS = 5";
comando.ExecuteNonQuery();
}
catch (Exception pru)
{
Microsoft.VisualBasic.Interaction.MsgBox("Error Restaurando base de datos de Actualización. Contacte con DALREVEL" + pru.Message, Microsoft.VisualBasic.MsgBoxStyle.OkOnly | Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Actualización Formulación");
fallo = true;
}
try
{
// For each Formutmp article with artcod below 2000, this copies artpa, artSS16, artcomen and the
// artpvp16 price into every price column of the formulacion art row with the same code. For
// example, source code 150 with artpvp16 3.25 sets artpvp1 through artpvp20 of art row 150 to
// 3.25. Codes with no matching row in art update nothing.
comando.CommandText = "use formulacion\r\n" +
"declare @i as numeric, @cod1 as numeric\r\n" +
"declare @precio as numeric(9,5)\r\n" +
"declare @nombre as nvarchar(50)\r\n" +
"declare @pa as integer\r\n" +
"declare @SS16 as bit\r\n" +
"declare @comen as nvarchar(250)\r\n" +
"declare articulo cursor for select artcod, artdes, artpa, artpvp16, artss16, artcomen  from formutmp..arto where artcod < 2000\r\n" +
"declare @articulo2 cursor \r\n" +
"open articulo\r\n" +
"fetch next from articulo into @i, @nombre, @pa, @precio, @SS16, @comen\r\n" +
"use formulacion\r\n" +
"WHILE @@FETCH_STATUS = 0\r\n" +
"begin\r\n" +
"set @articulo2 = cursor for select artcod from art where artdes = @nombre\r\n" +
"open @articulo2\r\n" +
"fetch next from @articulo2 into @cod1\r\n" +
"update art set artpa = @pa, artpvp1 = @precio, artpvp2 = @precio, artpvp3 = @precio, artpvp4 = @precio, artpvp5 = @precio, artpvp6 = @precio, artpvp7 = @precio, artpvp8 = @precio, artpvp9 = @precio, artpvp10 = @precio, artpvp11 = @precio, artpvp12 = @precio, artpvp13 = @precio, artpvp14 = @precio, artpvp15 = @precio, artpvp16 = @precio, artpvp17 = @precio, artpvp18 = @precio, artpvp19 = @precio, artpvp20 = @precio where artcod = @i\r\n" +
"update art set artSS16 = @SS16, artcomen = @comen  where artcod = @i\r\n" +
"deallocate @articulo2\r\n" +
"fetch next from articulo into @i, @nombre, @pa, @precio, @SS16, @comen\r\n" +
"End\r\n" +
"deallocate articulo";
comando.ExecuteNonQuery();
}
catch (Exception pru)
{
Microsoft.VisualBasic.Interaction.MsgBox("Error actualizando precios fase 1 SS2023 en la base de datos de formulación. Contacte con DALREVEL" + pru.Message, Microsoft.VisualBasic.MsgBoxStyle.OkOnly | Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Actualización Formulación");
fallo = true;
}
try
{
// This repeats the copy for codes 2000 through 2026, but matches on artdes instead of artcod. As a
// result, every art row with the same description is updated, whatever its code.
comando.CommandText = "use formulacion\r\n" +
"declare @i as numeric, @cod1 as numeric\r\n" +
"declare @precio as numeric(9,5)\r\n" +
"declare @nombre as nvarchar(50)\r\n" +
"declare @pa as integer\r\n" +
"declare @SS16 as bit\r\n" +
"declare @comen as nvarchar(250)\r\n" +
"declare articulo cursor for select artcod, artdes, artpa, artpvp16, artss16, artcomen  from formutmp..arto where artcod >= 2000 and artcod < 2027\r\n" +
"declare @articulo2 cursor \r\n" +
"open articulo\r\n" +
"fetch next from articulo into @i, @nombre, @pa, @precio, @SS16, @comen\r\n" +
"use formulacion\r\n" +
"WHILE @@FETCH_STATUS = 0\r\n" +
"begin\r\n" +
"set @articulo2 = cursor for select artcod from art where artdes = @nombre\r\n" +
"open @articulo2\r\n" +
"fetch next from @articulo2 into @cod1\r\n" +
"update art set artpa = @pa, artpvp1 = @precio, artpvp2 = @precio, artpvp3 = @precio, artpvp4 = @precio, artpvp5 = @precio, artpvp6 = @precio, artpvp7 = @precio, artpvp8 = @precio, artpvp9 = @precio, artpvp10 = @precio, artpvp11 = @precio, artpvp12 = @precio, artpvp13 = @precio, artpvp14 = @precio, artpvp15 = @precio, artpvp16 = @precio, artpvp17 = @precio, artpvp18 = @precio, artpvp19 = @precio, artpvp20 = @precio where artdes = @nombre\r\n" +
"update art set artSS16 = @SS16, artcomen=@comen  where artdes = @nombre\r\n" +
"deallocate @articulo2\r\n" +
"fetch next from articulo into @i, @nombre,@pa, @precio, @SS16, @comen\r\n" +
"End\r\n" +
"deallocate articulo";
comando.ExecuteNonQuery();
}
catch (Exception pru)
{
Microsoft.VisualBasic.Interaction.MsgBox("Error actualizando precios fase 2 SS2023 en la base de datos de formulación. Contacte con DALREVEL" + pru.Message, Microsoft.VisualBasic.MsgBoxStyle.OkOnly | Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Actualización Formulación");
fallo = true;
}
try
{
// With "=", the subquery must return at most one form. If it returns two, SQL Server raises an
// error that the catch reports. If it returns none, the comparison matches no rows.
comando.CommandText = "update Formafarvalor set FMVMAXSOE = 10 where FMVCODI = (select formafar.ffcod from Formafar where CHARINDEX('Solución laca de uñas', Formafar.ffdes) > 0)";
comando.ExecuteNonQuery();
comando.CommandText = "update Formafarvalor set FMVMAXSOE = 10 where FMVCODI = (select formafar.ffcod from Formafar where CHARINDEX('Suspensión laca de uñas', Formafar.ffdes) > 0)";
comando.ExecuteNonQuery();
}
catch (Exception)
{
Microsoft.VisualBasic.Interaction.MsgBox("Error actualizando Formas farmaceuticas 1");
fallo = true;
}
try
{
// A failure here is only shown as information and is not counted in fallo.
comando.CommandText = "drop database  formutmp";
comando.ExecuteNonQuery();
}
catch (Exception pru)
{
Microsoft.VisualBasic.Interaction.MsgBox("Los articulos nuevo ya estaban añadidos" + pru.Message, Microsoft.VisualBasic.MsgBoxStyle.Information, "Actualización Formulación");
}
// Only restarted when the login mode was changed, because that registry setting is read at service
// start. Stop and Start throw if the service name does not exist, and that error is reported.
if (cambio)
{
try
{
// ServiceController accepts either the service name or its display name. Each WaitForStatus call
// has no timeout and blocks until the service reaches that state.
var reiniciaServicioSQL = new System.ServiceProcess.ServiceController("SQL Server (FORMULACION)");
reiniciaServicioSQL.Stop();
reiniciaServicioSQL.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped);
reiniciaServicioSQL.Start();
reiniciaServicioSQL.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running);
}
catch (Exception pru)
{
Microsoft.VisualBasic.Interaction.MsgBox("Error reiniciando el servicio SQL Server (FORMULACION)    " + pru.Message, Microsoft.VisualBasic.MsgBoxStyle.OkOnly | Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Actualización Formulación");
fallo = true;
}
}
// Shown only when no step above failed; each failure has already been reported.
if (!fallo)
Microsoft.VisualBasic.Interaction.MsgBox("Proceso de actualización realizado correctamente. Ya puede utilizar el programa de Formulación", Microsoft.VisualBasic.MsgBoxStyle.Information, "Actualización Formulación");
// Closing the main form ends the application, because MyApplication uses
// ShutdownMode.AfterMainFormCloses.
conexion.Close();
Close();
}

private void Form1_FormClosed(object sender, FormClosedEventArgs e)
{
}
}
}
