/*
 * Data types for billing: Item describes a store product, and Result carries a purchase outcome
 * with its item, token and reason.
 */
using System;
using System.Security.Cryptography;
using LanmeTia;
using UnityEngine;


namespace LanmeTia {
namespace Billing {
	public class Item {
		public readonly BillingType Type;
		public readonly string Id;
		public readonly string Name;
		public readonly string Description;
		public readonly string Price;

		public Item(BillingType type, string id, string name, string description, string price) {
			Type = type;
			Id = id;
			Name = name;
			Description = description;
			Price = price;
		}
	}

	public class Result {
		public readonly BillingState State;
		public readonly Item Item;
		public readonly string Token;
		public readonly string Reason;
        /// <summary>
        /// Signature is the only mutable field; backends set it after construction when the store
        /// supplies one.
        /// </summary>
        public string Signature;

		public Result(BillingState state, Item item, string token, string reason) {
			State = state;
			Item = item;
			Token = token;
			Reason = reason;
		}

		public bool IsSuccess {
			get {
				return State == BillingState.SUCCESS;
			}
		}

		public enum BillingState {
			SUCCESS,
			FAILED
		}
	}
}
}
