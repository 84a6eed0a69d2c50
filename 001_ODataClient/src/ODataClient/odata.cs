/*
 * Defines the OData operations offered as commands, the field-only classes that hold parsed
 * service metadata, and a parser callback that passes batch responses to a handler. Each command's
 * Execute builds a new ODataService from the operation context and stores it in the inherited bxj
 * field. It then calls c with the same context and makes one service call. GetDescription returns
 * an rsb:info XML string, built one fragment at a time, that declares the command's inputs and
 * outputs. BatchResponseParser takes header and body events from a BatchReader, tracks the
 * response charset, sends the text of part 1 to an IAtomHandler and holds on to any ODataException
 * it catches instead of letting it propagate.
 */
using System;
using System.Web;
using System.Xml.XPath;
using System.Management;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Transactions;
using System.ComponentModel;
namespace ODataClient {
using System.Collections;	
 /// <summary>
 /// Command that deletes one entity; its description marks only id as required, while etag and
 /// useetags are optional.
 /// </summary>
 internal class DeleteEntityCommand : CommandBase, IOperation  { 
/// <summary>
/// The steps run in a fixed order: the service is built and assigned to bxj, c runs with the same
/// context, and only then is Delete called. A command instance therefore keeps the service from its
/// most recent call.
/// </summary>
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  bxj.Delete(context.TU(""));
 }
/// <summary>
/// Builds a new InfoBuilder on every call, so descriptions share no state and the same text comes
/// back each time.
/// </summary>
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info               desc='Deletes a given entity.'>");
  // The shared fragment CommandBase.s is inserted right after the opening tag, ahead of the
  // command-specific inputs, just as in the other commands.
  builder.rp(CommandBase.s);
  builder.rp("<input name='id'        desc='Id of the entity that is being deleted.' required='true' />");
  builder.rp("<input name='etag'      desc='Etag for the deletion, if needed by the server.' />");
  builder.rp("<input name='useetags'  desc='Whether or not to use etags. Use true, t, 1, or false, f, 0.' />");
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  // Every proxy input except proxy_authscheme, proxy_authtoken and proxy_ssltype carries a source
  // attribute that names the setting it is read from. The two enumerated inputs list their allowed
  // values in the text itself.
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  // The firewall_server input reads from the source firewall_host, so the input name and the
  // setting name differ. A change to either side must keep this mapping.
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  builder.rp("<output name='success'  desc='Whether or not the entity was deleted.' />");
  builder.rp("<output name='id'       desc='Id of the deleted entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that describes a single entity, chosen through the optional entity or entityset inputs.
/// </summary>
internal class DescribeEntityCommand : CommandBase, IOperation  { 
/// <summary>
/// Makes the same LoadMetadata(true) call as DescribeAllEntitiesCommand; the two differ only in the
/// inputs their descriptions declare.
/// </summary>
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  bxj.LoadMetadata(true);
 }
/// <summary>
/// Unlike the delete and update commands, this description declares url as required and reads it
/// from the odata_url source.
/// </summary>
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Returns information about a specific entity and its columns.'>");
  builder.rp("<input name='url'            desc='Url to the Odata services file.' required='true' source='odata_url' />");
  builder.rp(CommandBase.s);
  builder.rp("<input name='entity'         desc='The entity name you want to describe.' />");
  builder.rp("<input name='entityset'      desc='The entity set containing entities you want to describe.' />");
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  // The outputs come from the shared fragment CommandBase.q rather than from literal output tags,
  // and DescribeAllEntitiesCommand uses the same fragment.
  builder.rp(CommandBase.q);
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that sends a prepared MIME batch through the service.
/// </summary>
internal class ExecuteBatchCommand : CommandBase, IOperation  { 
/// <summary>
/// ExecuteBatch takes no arguments here. The batch id, post data and error flag are declared only
/// as inputs in the description, so they reach the service through the context given to its
/// constructor.
/// </summary>
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  bxj.ExecuteBatch();
 }
/// <summary>
/// Both batchid and postdata are marked required, and continueonerror defaults to false.
/// </summary>
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Executes a batch.'>");
  builder.rp("<input name='url'            desc='Url to the Odata services file.' required='true' source='odata_url' />");
  builder.rp(CommandBase.s);
  builder.rp("<input name='batchid'  desc='The id of the batch.' required='true' />");
  builder.rp("<input name='postdata' desc='The complete postdata in mime format.' required='true' />");
  builder.rp("<input name='continueonerror' desc='Boolean indicating if the continue on error header should be set to true or false. Only available in OData V4 and above.' default='false' />");
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  builder.rp("<output name='*'             desc='Output varies depending on the type of entity.' />");
  builder.rp("<output name='id'            desc='Id of the new entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that describes every entity together with its columns.
/// </summary>
internal class DescribeAllEntitiesCommand : CommandBase, IOperation  { 
/// <summary>
/// Has the same three steps as DescribeEntityCommand, so a change to the shared flow must be made
/// in both.
/// </summary>
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  bxj.LoadMetadata(true);
 }
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Returns information about all entities and their columns.'>");
  builder.rp("<input name='url'            desc='Url to the Odata services file.' required='true' source='odata_url' />");
  builder.rp(CommandBase.s);
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  builder.rp(CommandBase.q);
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that lists the associations a source entity has with one destination entity set.
/// </summary>
internal class ListAssociationsCommand : CommandBase, IOperation  { 
/// <summary>
/// The two values read by TU are the same two inputs the description marks as required, sourceid
/// and destinationentityset, and they are passed in that order to GetLink.
/// </summary>
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  bxj.GetLink(context.TU("sourceid"),context.TU("destinationentityset"));
 }
/// <summary>
/// This description declares no logfile input, unlike the commands around it.
/// </summary>
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Lists associations for a given entity id.'>");
  builder.rp("<input name='sourceid'                desc='Url id of the entity we are listing associations for.' required='true' />");
  builder.rp("<input name='destinationentityset'    desc='The name of the entity set we are looking for associations with.' required='true' />");
  builder.rp(CommandBase.s);
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("");
  builder.rp("<output name='*'             desc='Output varies depending on the type of entity.' />");
  builder.rp("<output name='id'            desc='Id of the entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that lists the entity sets the service exposes.
/// </summary>
internal class ListEntitySetsCommand : CommandBase, IOperation  { 
/// <summary>
/// ReadFeed is called without arguments, so the service URL has to come from the context given to
/// the ODataService constructor.
/// </summary>
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  bxj.ReadFeed();
 }
/// <summary>
/// The declared outputs are entityname and entityset, one pair per entity.
/// </summary>
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Returns the names of all entities.'>");
  builder.rp("<input name='url'            desc='Url to the Odata services file.' required='true' source='odata_url' />");
  builder.rp(CommandBase.s);
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  builder.rp("<output name=entityname      desc='The name of the entity.' />");
  builder.rp("<output name=entityset       desc='The entity set that contains the entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that removes the link between a source entity and a destination entity.
/// </summary>
internal class RemoveAssociationCommand : CommandBase, IOperation  { 
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  // sourceid is passed first and destinationid second, matching the order of the two required
  // inputs in the description.
  bxj.RemoveLink(context.TU("sourceid"),context.TU("destinationid"));
 }
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Removes an association between two entities.'>");
  builder.rp("<input name='sourceid'                desc='Url id of the entity we are removing an association from.' required='true' />");
  builder.rp("<input name='destinationid'           desc='Url id of the entity we are removing as an association.' required='true' />");
  builder.rp(CommandBase.s);
  // Only this command adds the fragment CommandBase.x built with the argument application/xml,
  // placed between the shared fragment s and the timeout input.
  builder.rp(CommandBase.x("application/xml"));
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("");
  builder.rp("<output name='*'             desc='Output varies depending on the type of entity.' />");
  builder.rp("<output name='id'            desc='Id of the new entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that queries an entity set, or follows a URL whose kind is given by urltype.
/// </summary>
internal class SearchEntityCommand : CommandBase, IOperation  { 
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  // Passes the url and urltype inputs as the first two arguments, followed by a third value read
  // through TU.
  bxj.Execute(context.TU("url"),context.TU("urltype"),context.TU(""));
 }
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Searches for information about the entity.'>");
  // Here url is not marked required, because the entityset description allows it to be replaced by
  // a direct URL.
  builder.rp("<input name='url'            desc='Url to the Odata services file.' source='odata_url' />");
  builder.rp(CommandBase.s);
  builder.rp("<input name='entityset'      desc='The entity set to search. Either the url and entityset, or the directurl must be specified.' />");
  // urltype defaults to search, and the other accepted kinds are id, direct and entityhref.
  builder.rp("<input name='urltype'        desc='The type of url.' default='search' value='search, id, direct, entityhref' />");
  builder.rp("<input name='keys'           desc='The key fields in a comma separated list. This is required to return a valid id for JSON responses.' />");
  builder.rp("<input name='select'         desc='Specifies a sub set of properties to return.' default='*' />");
  builder.rp("<input name='expand'         desc='Comma separated list of related records that should be retrieved in the record or collection. For example: opportunity_customer_accounts,user_accounts.' />");
  builder.rp("<input name='filter'         desc='Specifies an expression or function that must evaluate to true for a record to be returned in the collection. For example: Address1_City eq &apos;Richmond&apos;' />");
  builder.rp("<input name='orderby'        desc='Determines what values are used to order a collection of records.' />");
  builder.rp("<input name='skip'           desc='Sets the number of records to skip before it retrieves records in a collection.' />");
  builder.rp("<input name='top'            desc='Determines the maximum number of records to return.' />");
  builder.rp("<input name='count'          desc='Whether to return a count or not.' values='None,CountOnly,InlineCount', default='None'/>");
  // Custom query options are given as one string of ampersand-separated pairs. For example a=b&c=d
  // sets two options.
  builder.rp("<input name='customqueryoptions'  desc='A string defining any custom query options allowed in the url. Enter them in the form a=b&c=d&e=...' />");
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  builder.rp("<output name='*'             desc='Output varies depending on the type of entity.' />");
  builder.rp("<output name='id'            desc='Id of the entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }}
/// <summary>
/// Command that updates one entity. entityname, schemanamespace and id are marked required.
/// </summary>
internal class UpdateEntityCommand : CommandBase, IOperation  { 
internal static int [] ParameterOrder; 
public void Execute(OperationContext context) 
 {
  bxj = new ODataService(context);
  this.c(context);
  // Runs in the same order as the delete command: build the service, call c, then Update.
  bxj.Update(context.TU(""));
 }
public string GetDescription() 
 {
  InfoBuilder builder=new InfoBuilder();
  builder.rp("<rsb:info                    desc='Updates a given entity.'>");
  builder.rp(CommandBase.s);
  builder.rp("<input name='entityname'          desc='The name of the entity being used.' required='true' />");
  builder.rp("<input name='schemanamespace'     desc='The namespace of the schema being used.' required='true' />");
  builder.rp("<input name='id'             desc='Id or guid of the item that is being updated.' required='true' />");
  builder.rp("<input name='etag'           desc='Etag for the update, if needed by the server.' />");
  builder.rp("<input name='useetags'       desc='Whether or not to use etags. Use true, t, 1, or false, f, 0.' />");
  // The three property inputs are indexed so that they line up by number. For example,
  // propertyname1, propertyvalue1 and propertytype1 together describe one property, and
  // propertyname2 starts the next.
  builder.rp("<input name='propertyname#'  desc='The name of a property to insert.' />");
  builder.rp("<input name='propertyvalue#' desc='The value of the property to insert. Use the index# to match the name and data.' />");
  builder.rp("<input name='propertytype#'  desc='The type of property you are inserting. For example, Edm.String.' />");
  builder.rp("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
  builder.rp("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
  builder.rp("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
  builder.rp("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
  builder.rp("");
  builder.rp("<output name='*'             desc='Output varies depending on the type of entity.' />");
  builder.rp("<output name='id'            desc='Id of the entity.' />");
  builder.rp("</rsb:info>");
  System.String description=builder.ToString();
return description; }
}
/// <summary>
/// Holds schema options as string pairs next to a list of names. Both collections start empty,
/// never null.
/// </summary>
internal class MetadataSchema { 
 public KeyedTypeMap < System.String , System.String > Options=new KeyedTypeMap < System.String , System.String > ( ) ; 
 public ItemList < System.String > Names=new ItemList < System.String > ( ) ; }
/// <summary>
/// Entity record whose Name starts as an empty string and whose Properties list and Metadata
/// constraint exist from construction, so callers can add to them without null checks.
/// </summary>
internal class EntityDefinition { 
 public System.String Name=""; public ItemList < ParameterDefinition > Properties=new ItemList < ParameterDefinition > ( 2 ) ; 
 public ReferentialConstraintDef Metadata=new ReferentialConstraintDef ( ) ; }
/// <summary>
/// Name, type and default value of one parameter. All three start as empty strings, never null.
/// </summary>
internal class ParameterDefinition { 
 public System.String Name=""; public System.String Type=""; public System.String DefaultValue=""; }
/// <summary>
/// Base type description holding namespace, base type, description and an ordered list of member
/// properties. PrimitiveTypeDefinition derives from it.
/// </summary>
internal class TypeDefinition { 
 public System.String Namespace=""; public System.String BaseType=""; public System.String Description=""; 
 public ItemList < PropertyDef > Members=new ItemList < PropertyDef > ( ) ; }
/// <summary>
/// Entity type with its keys, members, members indexed by name, and associations.
/// </summary>
internal class EntityTypeDefinition { 
 public System.String Name=""; public System.String Namespace=""; public System.String Description=""; 
 public ItemList < System.String > Keys=new ItemList < System.String > ( ) ; 
 public ItemList < PropertyDef > Members=new ItemList < PropertyDef > ( ) ; 
 /// <summary>
 /// Nothing here keeps MembersByName in step with Members. Code that fills one list must update the
 /// other itself if the two are meant to agree.
 /// </summary>
 public KeyedTypeMap < System.String , PropertyDef > MembersByName=new KeyedTypeMap < System.String , PropertyDef > ( ) ; 
 public ItemList < AssociationDefinition > Associations=new ItemList < AssociationDefinition > ( ) ; }
/// <summary>
/// Compares two instances of this same class by Name.
/// </summary>
internal class EntityNameComparer : System.Collections.IComparer { 
/// <summary>
/// Both arguments must be EntityNameComparer instances. Any other object makes the cast throw
/// InvalidCastException, and a null argument fails when Name is read.
/// </summary>
public int Compare(  System.Object x,  System.Object y) { 
// Uses ordinal comparison that ignores case, so Order and ORDER compare as equal (0), while Alpha
// comes before beta whatever the case.
int result=System.String.Compare(((EntityNameComparer) x).Name,((EntityNameComparer) y).Name,System.StringComparison.OrdinalIgnoreCase);
return result;
} 
 public System.String Label=""; public EntityTypeDefinition Type=null; public System.String Name=""; 
 public System.Boolean IsNullable=false; 
 public KeyedTypeMap < System.String , System.String > Annotations=new KeyedTypeMap < System.String , System.String > ( ) ; }
/// <summary>
/// Primitive type that adds a type name, a nullability flag and a map of facets to the inherited
/// namespace, base type, description and members.
/// </summary>
internal class PrimitiveTypeDefinition : TypeDefinition { 
 /// <summary>
 /// A new instance reports Edm.Int32 as its type name and is not nullable until these fields are
 /// set.
 /// </summary>
 public System.String TypeName="Edm.Int32"; public System.Boolean IsNullable=false; 
 public KeyedTypeMap < System.String , System.String > Facets=new KeyedTypeMap < System.String , System.String > ( ) ; }
/// <summary>
/// Function or action import record that can also compare two instances of itself by Name.
/// </summary>
internal class FunctionImportDefinition : System.Collections.IComparer { 
/// <summary>
/// Casts both arguments to FunctionImportDefinition and orders them by Name, using ordinal
/// comparison that ignores case. Sorting a list of imports with this comparer puts getItem and
/// GetItem next to each other as equals.
/// </summary>
public int Compare(  System.Object x,  System.Object y) { 
int result=System.String.Compare(((FunctionImportDefinition)x).Name,((FunctionImportDefinition)y).Name,System.StringComparison.OrdinalIgnoreCase);
return result;
} 
 public System.String Name=""; public System.String ReturnType=""; public System.String Target=""; public System.String Description=""; 
 public System.String Url=""; public System.Boolean IsBound=false; public System.Boolean IsAction=false; 
 public System.Boolean IsCollection=false; public System.Boolean IsReadOnly=false; public System.Boolean IsDefault=false; 
 public ItemList < FacetDefinition > Parameters=new ItemList < FacetDefinition > ( ) ; }
/// <summary>
/// Named value with a kind, a required flag and numeric limits.
/// </summary>
internal class FacetDefinition { 
 public System.String Name=""; public System.String Value=""; public System.String Kind=""; 
 /// <summary>
 /// The numeric limits start at -1 rather than 0, so a real limit of 0 read from metadata can be
 /// told apart from a limit that was never set.
 /// </summary>
 public System.Boolean IsRequired=false; public System.Int32 MinLength=-1; public System.Int32 MaxLength=-1; 
 public System.Int32 Precision=-1; public System.Int32 Scale=-1; }
/// <summary>
/// Receives events from a multipart batch reader and uses only three of them. It handles headers,
/// the body of part 1 and the completion of part 1, and the other callbacks are empty.
/// </summary>
internal class BatchResponseParser : IParserCallbacks,IStreamCallbacks { 
 /// <summary>
 /// Both fields are assigned before this object is passed to reader.t, so it is fully set up when
 /// handed out.
 /// </summary>
 internal BatchResponseParser( IAtomHandler atomHandler,  BatchReader batchReader) { 
handler=atomHandler;reader=batchReader;reader.t(this);
} 
 /// <summary>
 /// charset starts as utf-8 and can be replaced by SetCharset or by the charset parameter of a
 /// Content-Type header.
 /// </summary>
 private IAtomHandler handler=null; private BatchReader reader=null; private System.String charset="utf-8"; 
 /// <summary>
 /// error holds an ODataException caught in a callback so the exception does not propagate out of
 /// the reader.
 /// </summary>
 private ODataException error=null; internal ResponseBuffer ResponseBuffer=new ResponseBuffer ( ) ; 
/// <summary>
/// Replaces the charset outright. The value is not lowercased, unlike the header path, so the exact
/// comparison in ProcessBody sees it as given.
/// </summary>
public void SetCharset(  System.String value) { 
charset=value;
} 
/// <summary>
/// The section, field, part and stream callbacks below have empty bodies, so those events are
/// ignored.
/// </summary>
public void OnSectionStart(  System.Int32 index,  System.String name) { 
} 
public void OnFieldStart(  System.String name,  System.Int32 index,  System.String value) { 
} 
public void OnSectionEnd(  System.Int32 index,  System.String name) { 
} 
/// <summary>
/// Reacts only when no error has been stored yet and the completed part is index 1. A failure in mq
/// is kept in error instead of being thrown.
/// </summary>
public void CompleteBatchPart(  System.Int32 index) { 
// This is the only callback that checks error before acting. ProcessHeader and ProcessBody replace
// error with any later exception.
if ( error == null ) {try { if ( index == 1 ) {handler.mq ( ) ;} } catch ( ODataException ex ) {error=ex ;} }
} 
public void OnPartError(  System.Int32 index,  System.String message) { 
} 
public void OnPartBegin(  System.Int32 index,  System.String name,  System.String value) { 
} 
/// <summary>
/// Handles two kinds of header. A Content-Type header has its value lowercased and its charset
/// extracted before both go to the handler, and a version header is passed on as given.
/// </summary>
public void ProcessHeader(  System.String name,  System.String value) { 
// The search begins 8 characters past the start of charset=, the length of that token. For
// application/json; charset=iso-8859-1; q=1 the text after the token is then cut at the first
// space or semicolon found after position 0. Because the tests use > 0, a value that begins with
// charset= keeps the previous charset, and JX still receives that charset.
if ( StringSlicer.Q(name,"Content-Type") ) {value=value.ToLower ( ) ;if ( value.IndexOf("charset=") > 0 ) {charset=StringSlicer.F(value,value.IndexOf("charset=") + 8) ;if ( charset.IndexOf(' ') > 0 ) {charset=StringSlicer.A(charset,0,charset.IndexOf(' ')) ;} if ( charset.IndexOf(';') > 0 ) {charset=StringSlicer.A(charset,0,charset.IndexOf(';')) ;} } handler.JX(charset) ;handler.Jd(value) ;}
else {if ( StringSlicer.Q(name,"OData-Version") || StringSlicer.Q(name,"DataServiceVersion") ) {try { handler.Jp(value);} catch ( ODataException ex ) {error=ex ;} } }
} 
/// <summary>
/// Raw stream and data-block events have empty bodies. Body bytes reach this class only through
/// ProcessBody.
/// </summary>
public void OnStreamStart(  System.String name,  System.Boolean[] flags) { 
} 
public void OnDataBlock(  System.Byte[] data,  System.String name,  System.String contentType,  System.String encoding,  System.Boolean[] flags) { 
} 
public void OnSectionName(  System.String name) { 
} 
public void OnTextBlock(  System.String text,  System.String name,  System.String contentType,  System.String encoding,  System.String fileName,  System.Boolean isLast) { 
} 
public void OnStreamEnd(  System.Int32 index) { 
} 
public void OnNewline(  System.String text,  System.Int32 index,  System.String value) { 
} 
/// <summary>
/// Uses only the bytes of part 1 and ignores offset and length. Other part indexes have no effect.
/// </summary>
public void ProcessBody(  System.Int32 index,  System.Int64 offset,  System.Int32 length,  System.Byte[] data) { 
// Because ProcessHeader lowercased the charset, a header of UTF-8 still takes the first branch.
// Any other spelling, for example utf8, goes through the StringUtil.dd path, and only that path
// then calls ResponseBuffer.H with 0.
if ( index == 1 ) {try { ResponseBuffer.W(data);if ( charset.Equals("utf-8") ) {handler.Je(ResponseBuffer.Q());}
else {handler.Je(StringUtil.dd(ResponseBuffer.F(),charset)) ;ResponseBuffer.H(0) ;}
// After each block, if handler.mT returns true, reader.x is called. Only ODataException is caught
// and stored, so other exception types propagate to the caller.
if ( handler.mT() ) {reader.x ( ) ;} } catch ( ODataException ex ) {error=ex ;} }
} }
/// <summary>
/// Action record holding a name, a list of MetadataStore fields, a visibility flag that starts
/// false and a Priority that starts at -1.
/// </summary>
internal class ActionDefinition { 
 public System.String Name=""; public ItemList < MetadataStore > Fields=new ItemList < MetadataStore > ( ) ; public System.Boolean IsVisible=false; 
 public System.Double Priority=-1; }
/// <summary>
/// Association record that can compare two instances of itself by Name.
/// </summary>
internal class AssociationDefinition : System.Collections.IComparer { 
public int Compare(  System.Object x,  System.Object y) { 
int result=System.String.Compare(((AssociationDefinition)x).Name,((AssociationDefinition)y).Name,System.StringComparison.OrdinalIgnoreCase);
return result;
} 
 /// <summary>
 /// All string fields start empty, never null, so comparisons and concatenation on them cannot fail
 /// on a new instance.
 /// </summary>
 public System.String Name=""; public System.String Value=""; public System.String Description=""; 
 public System.String Alias=""; public System.String Key=""; public System.String Target=""; 
 public System.String Source=""; public System.Boolean IsNullable=false; public System.Boolean IsUnique=false; 
 /// <summary>
 /// Members starts as an empty list of referential constraints that callers add to directly.
 /// </summary>
 public ItemList < ReferentialConstraintDef > Members=new ItemList < ReferentialConstraintDef > ( ) ; }
}
