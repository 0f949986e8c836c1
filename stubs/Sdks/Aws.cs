// Stand-in for the AWS SDK for Unity, callback style (Amazon.*: Cognito credentials, SNS push endpoints): ARNs computed from the inputs, callbacks on the main thread in a later frame (as the SDK's dispatcher).
using System;
using System.Security.Cryptography;
using System.Text;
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
	public class SubscribeResponse : Amazon.Runtime.AmazonWebServiceResponse { public string SubscriptionArn { get; set; } }
}

namespace Amazon.SimpleNotificationService
{
	using Amazon.Runtime;
	using Amazon.SimpleNotificationService.Model;

	public interface IAmazonSimpleNotificationService
	{
		void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request, AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback, AsyncOptions options = null);
		void SubscribeAsync(string topicArn, string protocol, string endpoint, AmazonServiceCallback<SubscribeRequest, SubscribeResponse> callback, AsyncOptions options = null);
		void DeleteEndpointAsync(DeleteEndpointRequest request, AmazonServiceCallback<DeleteEndpointRequest, DeleteEndpointResponse> callback, AsyncOptions options = null);
	}

	public class AmazonSimpleNotificationServiceClient : IAmazonSimpleNotificationService
	{
		readonly string region;

		public AmazonSimpleNotificationServiceClient(AWSCredentials credentials, RegionEndpoint region) { this.region = region.SystemName; }

		// arn:aws:sns:<region>:000000000000:endpoint/<platform>/<app>/<sha1(token)>, for an application ARN ending ":app/<platform>/<app>".
		public void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request, AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback, AsyncOptions options = null)
		{
			string app = request.PlatformApplicationArn ?? "";
			int at = app.IndexOf(":app/", StringComparison.Ordinal);
			Exception error = at < 0 || string.IsNullOrEmpty(request.Token) ? new ArgumentException("InvalidParameter: PlatformApplicationArn or Token") : null;
			var response = error != null ? null : new CreatePlatformEndpointResponse { EndpointArn = "arn:aws:sns:" + region + ":000000000000:endpoint/" + app.Substring(at + 5) + "/" + Sha1(request.Token) };
			Debug.Log("[AWS] CreatePlatformEndpoint " + (response != null ? response.EndpointArn : error.Message));
			StandInDispatcher.Post(() => callback?.Invoke(new AmazonServiceResult<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse>(response, error)));
		}

		public void SubscribeAsync(string topicArn, string protocol, string endpoint, AmazonServiceCallback<SubscribeRequest, SubscribeResponse> callback, AsyncOptions options = null)
		{
			Exception error = string.IsNullOrEmpty(topicArn) ? new ArgumentException("InvalidParameter: TopicArn") : null;
			var response = error != null ? null : new SubscribeResponse { SubscriptionArn = topicArn + ":" + Sha1(endpoint) };
			Debug.Log("[AWS] Subscribe " + endpoint + " to '" + topicArn + "'" + (error != null ? ": " + error.Message : ""));
			StandInDispatcher.Post(() => callback?.Invoke(new AmazonServiceResult<SubscribeRequest, SubscribeResponse>(response, error)));
		}

		public void DeleteEndpointAsync(DeleteEndpointRequest request, AmazonServiceCallback<DeleteEndpointRequest, DeleteEndpointResponse> callback, AsyncOptions options = null)
		{
			Debug.Log("[AWS] DeleteEndpoint " + request.EndpointArn);
			StandInDispatcher.Post(() => callback?.Invoke(new AmazonServiceResult<DeleteEndpointRequest, DeleteEndpointResponse>(new DeleteEndpointResponse(), null)));
		}

		static string Sha1(string s) { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant(); }
	}
}
