/*
 * Holds a page that starts an asynchronous fetch of orders from "api/Orders" into MyOrder when it
 * is built, and shows no content.
 */
using System;
using System.Collections.Generic;
using Plugin.RestClient;
using Xamarin.Forms;
using Calvatro.Model;

namespace Calvatro.Ivy
{
    public class Nita_Order:ContentPage
    {

        List<Order> MyOrder = new List<Order>();
        public Nita_Order() {

            MyFunction();

        }

        public async void MyFunction()

        {
                var client = new RestClient<Order>();
              MyOrder = await client.GetAsyncData("api/Orders");
        }
    }
}
