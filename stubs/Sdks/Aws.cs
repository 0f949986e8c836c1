// Stand-in for the AWS SDK for Unity, callback style (Amazon.*: Cognito credentials, SNS push endpoints): the endpoint ARN computed from the inputs, callbacks on the main thread in a later frame (as the SDK's dispatcher).
using System;
using UnityEngine;

namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");
		public string SystemName { get; }
		RegionEndpoint(string systemName) { SystemName = systemName; }
	}
}

namespace Amazon.Runtime
{
	public abstract class AWSCredentials { }
	public class AsyncOptions { }
	public class AmazonWebServiceRequest { }
	public class AmazonWebServiceResponse { }

	public class AmazonServiceResult<TRequest, TResponse> where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse
	{
		public TResponse Response { get; }
		public Exception Exception { get; }
		public AmazonServiceResult(TResponse response, Exception exception) { Response = response; Exception = exception; }
	}

	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
		where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse;
}

namespace Amazon.CognitoIdentity
{
	public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials
	{
		/// <summary>
		/// The pool id and region are ignored and no identity is fetched, unlike the SDK's Cognito
		/// credentials.
		/// </summary>
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { }
	}
}

namespace Amazon.SimpleNotificationService.Model
{
	public class CreatePlatformEndpointRequest : Amazon.Runtime.AmazonWebServiceRequest { public string Token { get; set; } public string PlatformApplicationArn { get; set; } }
	public class CreatePlatformEndpointResponse : Amazon.Runtime.AmazonWebServiceResponse { public string EndpointArn { get; set; } }
	public class DeleteEndpointRequest : Amazon.Runtime.AmazonWebServiceRequest { public string EndpointArn { get; set; } }
	public class DeleteEndpointResponse : Amazon.Runtime.AmazonWebServiceResponse { }
	public class SubscribeRequest : Amazon.Runtime.AmazonWebServiceRequest { }
	public class SubscribeResponse : Amazon.Runtime.AmazonWebServiceResponse { }
}

namespace Amazon.SimpleNotificationService
{
	using Amazon.Runtime;
	using Amazon.SimpleNotificationService.Model;

	public interface IAmazonSimpleNotificationService
	{
		void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request, AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback, AsyncOptions options);
		void SubscribeAsync(string topicArn, string protocol, string endpoint, AmazonServiceCallback<SubscribeRequest, SubscribeResponse> callback, AsyncOptions options);
		void DeleteEndpointAsync(DeleteEndpointRequest request, AmazonServiceCallback<DeleteEndpointRequest, DeleteEndpointResponse> callback, AsyncOptions options);
	}

	public class AmazonSimpleNotificationServiceClient : IAmazonSimpleNotificationService
	{
		readonly string region;

		public AmazonSimpleNotificationServiceClient(AWSCredentials credentials, RegionEndpoint region) { this.region = region.SystemName; }

		// arn:aws:sns:<region>:000000000000:endpoint/<platform>/<app>/<sha1(token)>, for an application ARN ending ":app/<platform>/<app>".
		public void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request, AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback, AsyncOptions options)
		{
			string app = request.PlatformApplicationArn;
			var response = new CreatePlatformEndpointResponse { EndpointArn = "arn:aws:sns:" + region + ":000000000000:endpoint/" + app.Substring(app.IndexOf(":app/") + 5) + "/" + StandInDispatcher.Sha1(request.Token) };
			Debug.Log("[AWS] CreatePlatformEndpoint " + response.EndpointArn);
			// The result is always a success with a null Exception, posted for a later frame; the
			// real SDK can report service errors in that field.
			StandInDispatcher.Post(() => callback(new AmazonServiceResult<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse>(response, null)));
		}

		/// <summary>
		/// SubscribeResponse here has no fields, where the SDK's carries the new subscription's
		/// ARN.
		/// </summary>
		public void SubscribeAsync(string topicArn, string protocol, string endpoint, AmazonServiceCallback<SubscribeRequest, SubscribeResponse> callback, AsyncOptions options)
		{
			Debug.Log("[AWS] Subscribe " + endpoint + " to '" + topicArn + "'");
			StandInDispatcher.Post(() => callback(new AmazonServiceResult<SubscribeRequest, SubscribeResponse>(new SubscribeResponse(), null)));
		}

		public void DeleteEndpointAsync(DeleteEndpointRequest request, AmazonServiceCallback<DeleteEndpointRequest, DeleteEndpointResponse> callback, AsyncOptions options)
		{
			Debug.Log("[AWS] DeleteEndpoint " + request.EndpointArn);
			StandInDispatcher.Post(() => callback(new AmazonServiceResult<DeleteEndpointRequest, DeleteEndpointResponse>(new DeleteEndpointResponse(), null)));
		}
	}
}
